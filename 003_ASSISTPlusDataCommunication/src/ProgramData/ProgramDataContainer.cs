using System;
using System.Collections.Generic;
namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Flat layout of a program file: the deck values sit in parallel arrays that share one index,
    /// one entry for each of Deck_Count sections.
    /// </summary>
    public struct ProgramDataContainer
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

        public int[] Deck_Offset_X { get; set; }

        public int[] Deck_Offset_Y { get; set; }

        public int[] Deck_Offset_Z { get; set; }

        public char[] Deck_Section { get; set; }

        /// <summary>
        /// Plates is private, so this struct only carries plates for its own members.
        /// </summary>
        private List<PlateContainer> Plates { get; set; }

        /// <summary>
        /// xA0
        /// </summary>
        public ushort Step_Count { get; set; }

        /// <summary>
        /// One step type for each of Step_Count steps.
        /// </summary>
        public ushort[] Step_Types { get; set; }

        /// <summary>
        /// Step Pipetting
        /// </summary>
        public Dictionary<int, short[]> Step_Pipetting_AspirationStartHeight { get; set; }

        /// <summary>
        /// Step Pipetting
        /// </summary>
        public Dictionary<int, short[]> Step_Pipetting_DisperseStartHeight { get; set; }

        /// <summary>
        /// Step Mix - SourceStartHeight
        /// </summary>
        public Dictionary<int, short[]> Step_Mix_SourceStartHeight { get; set; }

        /// <summary>
        /// Step Mix - TargetStartHeight
        /// </summary>
        public Dictionary<int, short[]> Step_Mix_TargetStartHeight { get; set; }

    }
}
