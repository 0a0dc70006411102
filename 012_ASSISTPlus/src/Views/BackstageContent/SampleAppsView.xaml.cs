using ASSIST_Plus.Controls;
using ASSIST_Plus.Library.Config;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaktionslogik für SampleAppsView.xaml
    /// </summary>
    public partial class SampleAppsView : UserControl
    {
        public SampleAppsView()
        {
            InitializeComponent();

            // attach or detach the sample files when the grid visibility changes
            this.GridView.IsVisibleChanged += GridView_IsVisibleChanged;
        }

        /// <summary>
        /// Any value that is not true is handled as hidden and detaches the list.
        /// </summary>
        private void GridView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // update the grid datasource
            if ((e.NewValue is bool) == true && (bool)e.NewValue == true)
            {
                // subscribe to our shared sample apps items in the collection
                if (this.GridView.ItemsSource == null)
                    this.GridView.ItemsSource = Globals.Instance.UserConfig.SampleFiles;
            }
            else if (this.GridView.ItemsSource != null)
            {
                // This runs before ItemsSource is cleared because the rows are looked up from the
                // attached list. Any other source type skips disposal but is still detached.
                var sampleFiles = this.GridView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ConfigFileItem>;
                if (sampleFiles != null)
                {
                    foreach (var file in sampleFiles.ToList()/* create a ToList enumerable copy that we can alter*/)
                    {
                        // Only rows that currently have a generated container are reached, so
                        // section content of rows without one is not disposed here.
                        var row = this.GridView.ItemContainerGenerator.ContainerFromItem(file) as GridViewRow;
                        if (row != null)
                        {
                            var deck = row.FindChildByType<DeckControl>();
                            if (deck != null && file.Config?.Deck?.Sections?.Any() == true)
                            {
                                foreach (var section in file.Config.Deck.Sections)
                                {
                                    var ctrl = deck.GetSectionControl(section, false);
                                    if (ctrl != null && ctrl.ContentItem != null)
                                        ctrl.ContentItem.Dispose();
                                }
                            }
                        }
                    }
                }

                // unsubscribe from our shared sample apps items in the collection
                this.GridView.ItemsSource = null;
            }
        }

        private void SampleAppsView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // find the grid control
            var gridView = sender as RadGridView;
            if (gridView != null)
            {
                // SelectedItem can still be null when the event fires, so the first added item is
                // used instead.
                var selectedConfigItem = gridView.SelectedItem as ConfigFileItem ?? e.AddedItems?.FirstOrDefault() as ConfigFileItem;
                // A change with no file item opens nothing and does not schedule a reset.
                if (selectedConfigItem != null)
                {
                    // check if we are in MainWindow or MainStarterWindow and pass the selected item to the viewmodel
                    var mainWindow = this.DataContext as MainWindowViewModel;
                    // If the DataContext is neither view model, nothing opens, but the selection
                    // is still reset.
                    if (mainWindow != null)
                        mainWindow.OpenAssistConfigFile(selectedConfigItem, clone: true);
                    else
                    {
                        var starterWindow = this.DataContext as MainStarterWindowViewModel;
                        if (starterWindow != null)
                            starterWindow.OpenAssistConfig(selectedConfigItem, clone: true);
                    }

                    // after a short delay reset the grid selection, so it is hard to create difference selection states when the user clicks quickly on different items
                    Task.Delay(new TimeSpan(0, 0, 1)).ContinueWith(o =>
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            // The continuation runs off the UI thread, so the grid is changed
                            // through the dispatcher.
                            gridView.Select(null);
                            gridView.SelectedItem = null;
                            if (gridView.CurrentCell != null)
                                gridView.CurrentCell.IsCurrent = false;
                        })
                    );
                }
            }
        }
    }
}
