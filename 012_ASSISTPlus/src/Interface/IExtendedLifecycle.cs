namespace ASSIST_Plus.Interface
{
    /// <summary>
    /// Add methods to indicate the Loading/Unloading process is complete
    /// </summary>
    public interface IExtendedLifecycle
    {
        /// <summary>
        /// Called once loading has finished.
        /// </summary>
        void Loaded();
        /// <summary>
        /// Called once unloading has finished.
        /// </summary>
        void Unloaded();
    }
}
