using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для MoveLeftIcon.xaml
    /// </summary>
    public partial class MoveLeftIcon : IconControl
    {
        public MoveLeftIcon()
        {
            // Loads the XAML drawing; without it the control renders empty.
            InitializeComponent();
        }
    }
}
