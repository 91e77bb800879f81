/*
 * Wraps a DepthRange so its ID, Min and Max can be bound and edited, writing each change straight
 * to the wrapped object and raising a property change, with conversions between the two types in
 * both directions.
 */
using PipeNetworkTools.NetworkQuantityLabel;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSettingDepthRange : VmPNPTContainerBase
    {
        /// <summary>
        /// Every property reads and writes through this object, and the DepthRange property hands
        /// it back.
        /// </summary>
        private DepthRange _originalDepthRange;

        public int ID
        {
            get
            {
                return _originalDepthRange.ID;
            }
            set
            {
                _originalDepthRange.ID = value;

                OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.GetProperty("ID").Name);
            }
        }

        public double Min
        {
            get
            {
                return _originalDepthRange.Min;
            }
            set
            {
                _originalDepthRange.Min = value;

                OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.GetProperty("Min").Name);
            }
        }

        public double Max
        {
            get
            {
                return _originalDepthRange.Max;
            }
            set
            {
                _originalDepthRange.Max = value;

                OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.GetProperty("Max").Name);
            }
        }

        public DepthRange DepthRange
        {
            get
            {
                return _originalDepthRange;

            }
        }

        public VmSettingDepthRange()
        {
            // Starts from a DepthRange built with all three values zero.
            _originalDepthRange = new DepthRange(0, 0, 0);
        }
        public VmSettingDepthRange(DepthRange depthRange)
        {
            _originalDepthRange = depthRange;
        }
        /// <summary>
        /// Being implicit, this lets a view model be passed wherever a DepthRange is expected; it
        /// returns the wrapped object through the DepthRange property.
        /// </summary>
        public static implicit operator DepthRange(VmSettingDepthRange vmSettingsDepthRange)
        {
            return vmSettingsDepthRange.DepthRange;
        }
        /// <summary>
        /// Creates a new wrapper around the given DepthRange on each conversion.
        /// </summary>
        public static explicit operator VmSettingDepthRange(DepthRange depthRange)
        {
            return new VmSettingDepthRange(depthRange);
        }
    }
}
