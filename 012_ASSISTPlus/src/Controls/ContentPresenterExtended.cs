using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// ContentPresenter that reports every change of its content, so a host can adjust the
    /// control it presents (e.g. enable it) once it arrives.
    /// </summary>
    public class ContentPresenterExtended : ContentPresenter
    {
        public event RoutedEventHandler ContentChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ContentProperty)
            {
                ContentChanged?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}
