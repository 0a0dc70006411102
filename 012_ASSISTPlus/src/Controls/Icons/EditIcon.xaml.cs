/*
 * Code-behind for EditIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für EditIcon.xaml
    /// </summary>
    public partial class EditIcon : IconControl
    {
        #region: Constructor

        public EditIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
