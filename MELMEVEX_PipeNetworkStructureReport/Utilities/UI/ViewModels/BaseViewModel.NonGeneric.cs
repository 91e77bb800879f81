using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace PipeNetworkStructureReport.Utilities.UI.ViewModels
{
    /// <summary>
    /// Base of every view model here: change notification and the view model that holds this one.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public BaseViewModel(BaseViewModel parent)
        {
            Parent = parent;
        }

        [XmlIgnore]
        public BaseViewModel Parent { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the old one.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
