using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Base class of the icons: the root element of each icon's XAML. The styles SourceIcon,
    /// TargetIcon and WasteIcon target it.
    /// </summary>
    public class IconControl : UserControl
    {
    }
}
