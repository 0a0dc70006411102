namespace ASSIST_Plus.Data.Communication
{
    /// <summary>
    /// The values rise in loading order, so comparisons like &gt;= HeaderLoaded test for at least
    /// that stage.
    /// </summary>
    public enum LoadedState
    {
        /// <summary>
        /// Deviceinfo has not been loaded, no connection
        /// </summary>
        NotLoaded = 0,

        /// <summary>
        /// Deviceinfo loaded, not Firmware
        /// </summary>
        MetaDataLoaded,

        /// <summary>
        /// Deviceinfo, Firmware loaded, no Pipettinginfo
        /// </summary>
        HeaderLoaded,

        /// <summary>
        /// All loaded
        /// </summary>
        CompletelyLoaded
    }
}
