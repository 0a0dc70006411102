namespace ASSIST_Plus.Updater
{
    /// <summary>
    /// Asks a running update check to stop; the check looks at it while it downloads.
    /// </summary>
    public class CancelUpdateToken
    {
        public bool Cancel { get; set; }
    }
}
