/*
 * Code-behind for DeleteIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für DeleteIcon.xaml
    /// </summary>
    public partial class DeleteIcon : IconControl
    {
        #region: Constructor

        public DeleteIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
