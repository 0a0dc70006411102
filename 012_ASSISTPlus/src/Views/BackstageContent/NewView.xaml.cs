/*
 * Handles template selection in the New view: the chosen template is passed to whichever supported
 * view model is the DataContext, and the grid's selection is cleared a second later.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for NewView.xaml
    /// </summary>
    public partial class NewView : UserControl
    {
        public NewView()
        {
            InitializeComponent();
        }

        private void Template_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var gridView = sender as RadGridView;
            if (gridView != null)
            {
                // Falls back to the first added item when SelectedItem is not yet a template.
                var template = gridView.SelectedItem as AssistConfigTemplate ?? (e.AddedItems?.FirstOrDefault() as AssistConfigTemplate);

                if (template != null)
                {
                    // Any other DataContext type ignores the selection.
                    if (DataContext is MainWindowViewModel)
                    {
                        ((MainWindowViewModel)DataContext).CreateNewAssistConfig(template);
                    }
                    else if (DataContext is MainStarterWindowViewModel)
                    {
                        ((MainStarterWindowViewModel)DataContext).CreateNewAssistConfig(template);
                    }

                    // Clearing runs on the UI thread after one second so the same template can be
                    // picked again; any selection change this raises finds no template and does
                    // nothing.
                    Task.Delay(new TimeSpan(0, 0, 1)).ContinueWith(o =>
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            gridView.Select(null);
                            gridView.SelectedItem = null;
                            if (gridView.CurrentCell != null)
                                gridView.CurrentCell.IsCurrent = false;
                        });
                    });
                }
            }
        }
    }
}
