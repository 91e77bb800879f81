using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using ZalteVia.Extensions;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZalteVia.ViewModels
{
    /// <summary>
    /// Represents a <see cref="T:MELMEVEX_AppCoreResources.Core.ListItem" /> item to the list box based on an <see cref="Enum" /> type.
    /// </summary>
    public class VmEnumListItem<T> : ListItem, INotifyPropertyChanged
        where T : Enum
    {
        private bool _isSelected;

        /// <summary>
        /// The enum value this item is assigned to.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this item is selected.
        /// </summary>
        public bool IsSelected
        {
            get => this._isSelected;
            set => this.SetProperty(ref this._isSelected, value);
        }

        /// <summary>
        /// Creates a new <see cref="VmEnumListItem{T}" /> object
        /// </summary>
        /// <param name="value">Corresponding enum value</param>
        public VmEnumListItem(T value)
        {
            this.Value = value;

            // One key drives the text, the alt text (key + "_AltText") and the icon, so all three
            // resources must exist under matching names.
            string keyName = this.Value.ToIconKey();

            this.Text       = UIStringsAlias.GetString(keyName);

            this.AltText    = UIStringsAlias.GetString(keyName + "_AltText");

            this.ImageSource = IconsAlias.GetString(keyName);
        }

        /// <summary>
        /// Returns a new <see cref="T:List{VmEnumListItem{T}}" />.
        /// </summary>
        /// <returns>
        /// Resulting list from <see cref="Enum" /> values.
        /// </returns>
        public static List<VmEnumListItem<T>> GetList()
            => Enum.GetValues(typeof(T))
                .Cast<T>()
                .Select(x => new VmEnumListItem<T>(x))
                .ToList();

        /// <summary>
        /// Same equality guard as the other view models: repeated equal values raise no
        /// notification.
        /// </summary>
        protected bool SetProperty<TR>(ref TR storage, TR value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<TR>.Default.Equals(storage, value)) return false;
            storage = value;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Hides the base event so bindings on this type receive the selection change.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        
        protected new void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
