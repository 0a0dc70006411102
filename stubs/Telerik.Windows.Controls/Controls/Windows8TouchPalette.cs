// Stand-in for Telerik UI for WPF: the Windows8Touch theme palette.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The values of the Windows8Touch theme that the program reads.
    /// </summary>
    public class Windows8TouchPalette
    {
        /// <summary>
        /// The palette in use.
        /// </summary>
        public static Windows8TouchPalette Palette { get; } = new Windows8TouchPalette();

        /// <summary>
        /// The theme's standard font size.
        /// </summary>
        public double FontSize { get; set; } = 15d;
    }
}
