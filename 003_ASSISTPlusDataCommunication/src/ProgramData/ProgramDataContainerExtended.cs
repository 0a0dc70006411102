/*
 * Holds a whole program as one value: header version numbers, a UUID and the pipette and tip IDs,
 * tip-eject flags and the deck count, followed by lists of deck sections, reservoirs, plates and
 * steps plus two index fields. Since it is a struct, a copy duplicates only the list references,
 * so copies share the same lists.
 */
using System;
using System.Collections.Generic;
namespace ASSIST_Plus.Data.Communication.ProgramData
{
    public struct ProgramDataContainerExtended
    {
        public int Header_FileVersion { get; set; }

        public int Header_VIALABVersion { get; set; }

        public int Header_VIALABRevision { get; set; }

        public int Header_VIALABSubrevision { get; set; }

        public Guid Header_UUID { get; set; }

        public int Header_PipetteId { get; set; }

        public int Header_TipId { get; set; }

        /// <summary>
        /// x76 - Flags:
        /// 0 - retract
        /// 1 - away position at X axis
        /// </summary>
        public int Settings_TipEject { get; set; }

        /// <summary>
        /// offset: 0x77
        /// </summary>
        public int Deck_Count { get; set; }

        /// <summary>
        /// In a default-constructed value, each list property is null until it is assigned.
        /// </summary>
        public List<DeckSectionContainer> Deck_Sections { get; set; }

        public List<ReservoirContainer> Reservoirs { get; set; }

        public List<PlateContainer> Plates { get; set; }

        /// <summary>
        /// xA0
        /// </summary>
        public ushort Step_Count { get; set; }

        public int SelectedIndex { get; set; }

        public int Stepindex { get; set; }

        public List<StepContainer> Steps { get; set; }
    }
}
