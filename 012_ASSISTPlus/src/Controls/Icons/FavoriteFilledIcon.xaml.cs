using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для FavoriteFilledIcon.xaml
    /// </summary>
    public partial class FavoriteFilledIcon : IconControl
    {
        public FavoriteFilledIcon()
        {
            // Loads the XAML drawing; without it the control renders empty.
            InitializeComponent();
        }
    }
}
