/*
 * Hands a tube holder to the shared labware editor base, which turns on its edit mode and change
 * tracking, and lists well shape choices.
 */
using System.Collections.Generic;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Tubeholder;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the tube holder configuration window.
    /// </summary>
    public class TubeholderConfigurationWindowViewModel : LabwareConfigurationWindowViewModel<Tubeholder>
    {
        public TubeholderConfigurationWindowViewModel(Tubeholder tubeholder) : base(tubeholder)
        {
        }

        public List<KeyValuePair<WellShape, string>> WellShapes { get; } = GetEnumEntries<WellShape>();

        /// <summary>
        /// Built once per window from every bottom shape member, each shown by its localized
        /// description.
        /// </summary>
        public List<KeyValuePair<WellBottomShape, string>> WellBottomShapes { get; } = GetEnumEntries<WellBottomShape>();
    }
}
