using System;

namespace ASSIST_Plus.Themes
{
    /// <summary>
    /// UserInterfaceDialogButtons values
    /// </summary>
    [Flags]
    public enum DialogButtons
    {
        /// <summary>
        /// Display OK button
        /// </summary>
        Ok = 1,
        /// <summary>
        /// Display Yes button
        /// </summary>
        Yes = 2,
        /// <summary>
        /// Display No button
        /// </summary>
        No = 4,
        /// <summary>
        /// Display Cancle button
        /// </summary>
        Cancle = 8
    }
}
