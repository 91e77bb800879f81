/*
 * Presents one pipe crossing for binding: each getter reads straight from the wrapped crossing, so
 * values are current at the moment of reading and bindings refresh only when a caller announces
 * them through TriggerChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPipeCrossing : INotifyPropertyChanged
    {
        private LorroRen.Interfaces.IPipeCrossing _crossing;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raises PropertyChanged for any given name, letting outside code refresh properties that
        /// this class never announces itself.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public string HigherPipeName
        {
            get
            {
                return _crossing.HigherPipe.Name;
            }
        }
        public string LowerPipeName
        {
            get
            {
                return _crossing.LowerPipe.Name;
            }
        }
        public long LowerPipeId
        {
            get
            {
                // Both Id properties expose the pipes' Handle values rather than database ids.
                return _crossing.LowerPipe.Handle ;
            }
        }
        public long HigherPipeId
        {
            get
            {
                return _crossing.HigherPipe.Handle;
            }
        }
        public string Location
        {
            get
            {
                var point = _crossing.CrossingLocation;
                // Uses default number formatting in the current culture, so X 12.5 and Y 40 show
                // as "12.5, 40", with no rounding and no units.
                return point.X + ", " + point.Y;
            }
        }
        public string SeparationDistance
        {
            get
            {
                return _crossing.SeparationDistance.ToString();
            }
        }
        public ObservableCollection<VmPipeCrossingLabel> Labels
        {
            get
            {
                return new ObservableCollection<VmPipeCrossingLabel>();
            }

        }
        public ObservableCollection<VmPipeCrossingLabel> SelectedItems { get; set; } = new ObservableCollection<VmPipeCrossingLabel>();

        public VmPipeCrossing()
        {
        }
        /// <summary>
        /// The parameterless constructor leaves the crossing unset; this one supplies the crossing
        /// that every getter reads.
        /// </summary>
        public VmPipeCrossing(LorroRen.Interfaces.IPipeCrossing crossing) : this()
        {
            _crossing = crossing;
        }
    }
}
