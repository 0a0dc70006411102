/*
 * Code-behind for BackIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für BackIcon.xaml
    /// </summary>
    public partial class BackIcon : IconControl
    {
        #region: Constructor

        public BackIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
