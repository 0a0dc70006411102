/*
 * Code-behind for CopyIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für CopyIcon.xaml
    /// </summary>
    public partial class CopyIcon : IconControl
    {
        #region: Constructor

        public CopyIcon()
        {
            InitializeComponent();
        }

        #endregion
    }
}
