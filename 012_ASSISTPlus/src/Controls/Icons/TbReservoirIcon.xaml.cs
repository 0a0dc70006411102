using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TbReservoirIcon.xaml
    /// </summary>
    public partial class TbReservoirIcon : IconControl
    {
        public TbReservoirIcon() {
            // InitializeComponent loads the vector drawing declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
