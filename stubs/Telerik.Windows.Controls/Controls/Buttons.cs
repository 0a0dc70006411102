// Stand-in for Telerik UI for WPF: the buttons and the progress bar, over their WPF counterparts.
namespace Telerik.Windows.Controls
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// A ribbon <see cref="Button"/>.
    /// </summary>
    public class RadRibbonButton : Button
    {
    }

    /// <summary>
    /// A <see cref="ToggleButton"/>.
    /// </summary>
    public class RadToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// A <see cref="ProgressBar"/>.
    /// </summary>
    public class RadProgressBar : ProgressBar
    {
    }
}
