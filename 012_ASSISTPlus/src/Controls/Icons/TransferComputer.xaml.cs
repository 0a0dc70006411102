using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TransferComputer.xaml
    /// </summary>
    public partial class TransferComputer : IconControl
    {
        /// <summary>
        /// Must run first, or the icon shows none of its XAML content.
        /// </summary>
        public TransferComputer() {
            InitializeComponent();
        }
    }
}
