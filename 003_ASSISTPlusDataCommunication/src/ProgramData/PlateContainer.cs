namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Geometry of a plate, measured from the chosen anchor corner.
    /// </summary>
    public class PlateContainer
    {
        /// <summary>
        /// xA2
        /// values from @enum TE_AnchorPoint - use only one for each operation
        /// 0x0000 (1) = Top Left
        /// 0x0001 (2) = Top Right
        /// 0x0100 (256) = Bottom Left
        /// 0x0101 (257) = Bottom Right
        /// </summary>
        public ushort AnchorPoint { get; set; }

        /// <summary>
        /// Offset to <see cref="HeaderDeck.UserOffsetX"/> [micro steps]
        /// </summary>
        public int Position_X { get; set; }

        /// <summary>
        /// Offset to <see cref="HeaderDeck.UserOffsetY"/> [micro steps]
        /// </summary>
        public int Position_Y { get; set; }

        /// <summary>
        /// Distance in x direction between two wells, non-negative [micro steps]
        /// </summary>
        public ushort Raster_X { get; set; }

        /// <summary>
        /// Distance in y direction between two wells, non-negative [micro steps]
        /// </summary>
        public ushort Raster_Y { get; set; }

        /// <summary>
        /// As defined in @struct TE_WellFormat
        /// used in @function VALF_Plate_AspirationStart and
        /// @function VALF_Plate_DispenseStart
        /// [microsteps]
        /// </summary>
        public int ClearHeight { get; set; }

        /// <summary>
        /// Bounding box in x direction [microsteps]
        /// </summary>
        public ushort Footprint_X { get; set; }

        /// <summary>
        /// Bounding box in y direction [microsteps]
        /// </summary>
        public ushort Footprint_Y { get; set; }

        /// <summary>
        /// Total height [microsteps]
        /// </summary>
        public ushort TotalHeight { get; set; }

    }
}
