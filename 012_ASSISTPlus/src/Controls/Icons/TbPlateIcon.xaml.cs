using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TbPlateIcon.xaml
    /// </summary>
    public partial class TbPlateIcon : IconControl
    {
        public TbPlateIcon() {
            // InitializeComponent loads the vector drawing declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
