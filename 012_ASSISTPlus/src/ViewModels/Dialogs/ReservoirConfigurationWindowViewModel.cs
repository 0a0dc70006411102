using System.Collections.Generic;
using ASSIST_Plus.Library.Labware.Reservoir;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the reservoir configuration window.
    /// </summary>
    public class ReservoirConfigurationWindowViewModel : LabwareConfigurationWindowViewModel<Reservoir>
    {
        public ReservoirConfigurationWindowViewModel(Reservoir reservoir) : base(reservoir)
        {
        }

        public List<KeyValuePair<ReservoirType, string>> ReservoirTypes { get; } = GetEnumEntries<ReservoirType>();
    }
}
