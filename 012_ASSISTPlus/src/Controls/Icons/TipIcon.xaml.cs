/*
 * Code-behind for TipIcon, an IconControl whose constructor only calls InitializeComponent to load
 * its XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für TipIcon.xaml
    /// </summary>
    public partial class TipIcon : IconControl
    {
        #region: Constructor

        public TipIcon()
        {
            InitializeComponent();
        }

        #endregion
    }
}
