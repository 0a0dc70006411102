/*
 * Code-behind for FavoriteIcon, an IconControl whose constructor only calls InitializeComponent to
 * load its paired XAML markup.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für FavoriteIcon.xaml
    /// </summary>
    public partial class FavoriteIcon : IconControl
    {
        #region: Constructor

        public FavoriteIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
