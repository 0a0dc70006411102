using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TbDeckIcon.xaml
    /// </summary>
    public partial class TbDeckIcon : IconControl
    {
        public TbDeckIcon()
        {
            // Loads the XAML drawing; without it the control renders empty.
            InitializeComponent();
        }
    }
}
