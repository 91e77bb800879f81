/*
 * Base for the palette view models. It supplies property-change notification, the palette name,
 * the application data, and a refresh command that calls the virtual RefreshData. Both derived
 * palettes in this set override RefreshData and also replace CommandRefresh with their own cached
 * command.
 */
using FlexLicense;
using PipeNetworkToolsCore;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Modules;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteBase : INotifyPropertyChanged
    {
        #region Fields

        private string _paletteName;

        FlexAppData _appData;
        #endregion

        #region Events...

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when this is called with no argument from a property
        /// setter; the callers here pass the name explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Public, so commands and outside code can raise a change for any property name. It has
        /// the same effect as OnPropertyChanged but cannot be overridden.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region Properties...

        public string PaletteName
        {
            get { return _paletteName; }
            set
            {
                _paletteName = value;
                OnPropertyChanged("PaletteName");
            }
        }

        public FlexAppData AppData
        {
            get { return _appData; }
            set
            {
                _appData = value;
                OnPropertyChanged("AppData");
            }
        }
        #endregion


        #region Constructors..

        public VmPaletteBase()
        {

        }

        public VmPaletteBase(string paletteName)
        {
            // Sets the field directly, so no PropertyChanged is raised during construction.
            _paletteName = paletteName;
        }

        #endregion

        private void GetSettings()
        {

        }


        /// <summary>
        /// Empty here. The refresh command calls it, so a palette that does not override it
        /// refreshes nothing.
        /// </summary>
        public virtual void RefreshData()
        {

        }

        #region Commmands

        private ICommand _refresh;

        public virtual ICommand CommandRefresh
        {
            get
            {
                // Created once and cached; the virtual dispatch of RefreshData sends the call to
                // the derived palette.
                return _refresh ?? (_refresh = new RelayCommand(x =>
                {
                    //Refresh Data in Palette...
                    RefreshData();

                }));
            }
        }
        #endregion
    }
}
