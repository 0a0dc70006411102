namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Describes one reagent reservoir: where it sits on the deck, its compartment grid and its
    /// fill volumes.
    /// </summary>
    public class ReservoirContainer
    {
        /// <summary>
        /// xA2
        /// </summary>
        public int CompartmentCount { get; set; }

        /// <summary>
        /// Valid @enum TE_ReservoirType
        /// </summary>
        public ushort ID { get; set; }

        public ushort AnchoirPoint { get; set; }

        /// <summary>
        /// [µl]
        /// </summary>
        public ushort NominalVolume { get; set; }

        /// <summary>
        /// As defined in @struct TE_Volume
        /// [µl]
        /// </summary>
        public ushort[] StartVolume { get; set; }

        /// <summary>
        /// Offset in X direction to <see cref="HeaderDeck.UserOffsetX"/> [micro steps]
        /// </summary>
        public int Position_X_Center { get; set; }

        /// <summary>
        /// Offset in Y direction to <see cref="HeaderDeck.UserOffsetY"/> [micro steps]
        /// </summary>
        public int Position_Y_Center { get; set; }

        /// <summary>
        /// 0 - height equal the rim of the reagent reservoir
        /// </summary>
        public int HeightNominalValue { get; set; }

        /// <summary>
        /// Height at which the reservoir counts as empty, in the same units as HeightNominalValue.
        /// </summary>
        public int HeightZeroVolume { get; set; }

        /// <summary>
        /// As defined in @struct TE_ResidualCompartmentFormat
        /// </summary>
        public int ClearHeight { get; set; }

        /// <summary>
        /// µSteps
        /// </summary>
        public ushort RasterCompartment_X { get; set; }

        /// <summary>
        /// µSteps
        /// </summary>
        public ushort RasterCompartment_Y { get; set; }

        public ushort FormulaNumber { get; set; }

        /// <summary>
        /// µSteps
        /// </summary>
        public ushort Footprint_X { get; set; }

        /// <summary>
        /// µSteps
        /// </summary>
        public ushort Footprint_Y { get; set; }

        /// <summary>
        /// µSteps
        /// </summary>
        public ushort TotalHeight { get; set; }
    }
}
