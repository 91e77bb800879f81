/*
 * Binds the network name format and counter code of a SettingsSplitMergeParts object held in the
 * inherited Settings. While Settings is null, it returns an empty format and "<cnt>" and ignores
 * writes.
 */
using Settings;

namespace PipeNetworkTools.UI.ViewModels
{
    internal class VmSettingsSplitMergeNetworks : VmPNPTContainerBase
    {
        public string NetworkNameFormat
        {
            get
            {
                // Only null is tested before the direct cast, so a Settings of any other type
                // throws InvalidCastException here and in the other accessors.
                if (Settings != null)
                    return ((SettingsSplitMergeParts)Settings).NetNameFormat;
                else
                    return "";
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsSplitMergeParts)Settings).NetNameFormat = value;
                    OnPropertyChanged(nameof(NetworkNameFormat));
                }
            }
        }

        public string CounterFormat
        {
            get
            {
                if (Settings != null)
                    return ((SettingsSplitMergeParts)Settings).CounterCode;
                else
                    return "<cnt>";
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsSplitMergeParts)Settings).CounterCode = value;
                    OnPropertyChanged(nameof(CounterFormat));
                }
            }
        }

        public VmSettingsSplitMergeNetworks()
        {
        }

        public VmSettingsSplitMergeNetworks(SettingsSplitMergeParts settings)
        {
            // The parameterless constructor leaves Settings null, which keeps both properties at
            // their fallbacks.
            Settings = settings;
        }
    }
}
