/*
 * Hands a plate to the shared labware editor base, which turns on its edit mode and change
 * tracking, and lists well shape choices.
 */
using System.Collections.Generic;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Plate;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the plate configuration window.
    /// </summary>
    public class PlateConfigurationWindowViewModel : LabwareConfigurationWindowViewModel<Plate>
    {
        public PlateConfigurationWindowViewModel(Plate plate) : base(plate)
        {
        }

        /// <summary>
        /// Every member of the enum appears, with its localized description as the shown text.
        /// </summary>
        public List<KeyValuePair<WellShape, string>> WellShapes { get; } = GetEnumEntries<WellShape>();

        public List<KeyValuePair<WellBottomShape, string>> WellBottomShapes { get; } = GetEnumEntries<WellBottomShape>();
    }
}
