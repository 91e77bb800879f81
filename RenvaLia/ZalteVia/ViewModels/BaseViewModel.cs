/*
 * Base for the settings and window view models. It is a list item whose Name is mirrored into
 * Text, with a selection flag that calls overridable hooks and its own change notification.
 * Derived classes override OnSelected and OnDeselected, and override ToModel when they map to a
 * settings object.
 */
using SCSettings;

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalteVia.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a base <see cref="T:MELMEVEX_AppCoreResources.Core.ListItem" /> that implements INotifyPropertyChanged for thread safe data binding.
    /// </summary>
    public abstract class BaseViewModel : MELMEVEX_AppCoreResources.Core.ListItem, INotifyPropertyChanged
    {
        private string _name;
        private bool _isSelected;

        // View models with no settings model of their own do not override this.
        public virtual SettingsSCBase ToModel() => throw new System.NotSupportedException();

        public string Name
        {
            get => _name;
            set
            {
                // SetProperty announces Name only on a change, but Text is then copied and
                // announced on every set, so a list showing Text refreshes even when the name was
                // already equal.
                this.SetProperty(ref this._name, value);
                this.Text = value;
                NotifyPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Used to determine if current service connection has been selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The result of SetProperty is ignored, so a hook runs on every assignment:
                // setting true twice calls OnSelected twice.
                this.SetProperty(ref this._isSelected, value);

                if (!_isSelected)
                {
                    OnDeselected();
                }
                else
                {
                    OnSelected();
                }
            }
        }

        public BaseViewModel(string imageSource) : base(string.Empty, imageSource, "")
        {
        }

        public BaseViewModel(string text, string imageSource) : base(text, imageSource, "")
        {
        }

        protected void UpdateText(string newText)
        {            
        }
        
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            // An equal value returns false and raises nothing.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Because INotifyPropertyChanged is listed again, interface subscribers such as bindings
        /// get this event and not the one it hides on ListItem.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected new void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Empty here; derived view models override it to react when the item loses selection.
        /// </summary>
        protected virtual void OnDeselected()
        {
        }

        protected virtual void OnSelected()
        {
        }
    }
}
