namespace ASSIST_Plus.Utils
{
    /// <summary>
    /// List of columns shown in labware lists
    /// </summary>
    public enum LabwareListColumns
    {
        /// <summary>
        /// Icon of given labware (e.g. 24-well plate)
        /// </summary>
        Icon = 0,
        /// <summary>
        /// Manufacturer name (e.g. Thermo)
        /// </summary>
        Manufacturer = 1,
        /// <summary>
        /// Part number of labware (e.g. SA-1245)
        /// </summary>
        PartNumber = 2,
        /// <summary>
        /// Description of labware (e.g. 96-well plate, V-bottom)
        /// </summary>
        Description = 3,
        /// <summary>
        /// Favorite icon for Ixveren labware
        /// </summary>        
        FavIxveren = 4,
        /// <summary>
        /// Action column (e.g. Used, Select or Add to favorite)
        /// </summary>
        Action = 5,
        /// <summary>
        /// Channels of labware (8 10mL or 12 5mL)
        /// </summary>
        Channels = 6,
        /// <summary>
        /// Maximum volume the cells can contain (e.g. 10.000mL)
        /// </summary>
        MaxVolume = 7
    }
}
