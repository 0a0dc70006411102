/*
 * Code-behind for ImportIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für ImportIcon.xaml
    /// </summary>
    public partial class ImportIcon : IconControl
    {
        #region: Constructor

        public ImportIcon()
        {
            InitializeComponent();
        }

        #endregion
    }
}
