/*
 * Wraps a list entry with an AutoCAD object id, so a list can show text and an image while keeping
 * a handle to the drawing object it stands for. Changes made through UpdateText or SetProperty are
 * announced on this class's own PropertyChanged event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using MELMEVEX_AppCoreResources;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;

namespace ZalteVia.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    /// Provides a standard <see cref="T:MELMEVEX_AppCoreResources.Core.ListItem" /> object 
    /// that is supercharged with an object id for AutoCAD
    /// </summary>
    public class ACADListItem : ListItem, INotifyPropertyChanged
    {
        public IAcadObjectId ObjectId { get; set; }

        /// <summary>
        /// Calls the parameterless base constructor, so only Text and the id are set here; image
        /// and alternate text keep whatever the base assigns.
        /// </summary>
        public ACADListItem(string text, IAcadObjectId objId)
        {
            this.Text = text;
            this.ObjectId = objId;
        }

        public ACADListItem(string text, string imageSource, IAcadObjectId objId, string altText = "") :
            base(text, imageSource, altText)
        {
            this.Text = text;
            this.AltText = altText;
            this.ImageSource = imageSource;
            this.ObjectId = objId;
        }

        public ACADListItem(string text, string imageSource, int width, int height, IAcadObjectId objId,
            string altText = "")
            : base(text, imageSource, width, height, altText)
        {
            this.ObjectId = objId;
        }

        /// <summary>
        /// Updates the text
        /// </summary>
        /// <param name="newText"></param>
        public void UpdateText(string newText)
        {
            this.Text = newText;
            // Raises the Text notification on every call, even when newText equals the current
            // text.
            this.NotifyPropertyChanged(nameof(Text));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            // Equal values return false without raising anything, so listeners only hear about
            // real changes.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }
      

        /// <summary>
        /// Because INotifyPropertyChanged is listed again on this class, subscribers through that
        /// interface, such as WPF bindings, attach to this event and not to the one it hides on
        /// ListItem.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected new void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
