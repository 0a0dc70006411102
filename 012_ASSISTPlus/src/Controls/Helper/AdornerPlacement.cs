namespace ASSIST_Plus.Controls.Helper
{
    /// <summary>
    /// Describes the side of the adorned element to align the adorner with.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Inside bounderies of ListBox
        /// </summary>
        Inside,

        /// <summary>
        /// Outside bounderies of Listbox
        /// </summary>
        Outside,
    }
}
