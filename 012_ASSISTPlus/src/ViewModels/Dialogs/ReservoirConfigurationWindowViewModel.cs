using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The types the editor offers; the custom layout has no side views to draw.
        /// </summary>
        public List<KeyValuePair<ReservoirType, string>> ReservoirTypes { get; } = GetEnumEntries<ReservoirType>().Where(t => t.Key != ReservoirType.CUSTOM).ToList();
    }
}
