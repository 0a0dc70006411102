using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для MoveRightIcon.xaml
    /// </summary>
    public partial class MoveRightIcon : IconControl
    {
        public MoveRightIcon()
        {
            // Loads the XAML drawing; without it the control renders empty.
            InitializeComponent();
        }
    }
}
