/*
 * Code-behind for ExportIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für ExportIcon.xaml
    /// </summary>
    public partial class ExportIcon : IconControl
    {
        #region: Constructor

        public ExportIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
