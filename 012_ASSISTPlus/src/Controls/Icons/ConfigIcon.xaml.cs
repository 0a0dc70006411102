/*
 * Code-behind for ConfigIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für ConfigIcon.xaml
    /// </summary>
    public partial class ConfigIcon : IconControl
    {
        #region: Constructor

        public ConfigIcon()
        {
            InitializeComponent();
        }

        #endregion
    }
}
