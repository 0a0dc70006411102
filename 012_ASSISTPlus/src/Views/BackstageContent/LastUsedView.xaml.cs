/*
 * Shows the user's recent configuration files in a grid that is bound only while it is visible,
 * and opens a file when its row is selected. When the grid becomes visible it binds to the
 * recent-files collection in the global user config. When it is hidden, it disposes the content
 * item of each deck section control in the realised rows and then unbinds. A selection is passed
 * to whichever view model is the data context, and one second later the selection and current cell
 * are cleared, which lets a click on the same row raise SelectionChanged again.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.ViewModels;
using System.Threading.Tasks;
using System.Windows.Controls;
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Linq;
using System.Security.Principal;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for LastUsedView.xaml
    /// </summary>
    public partial class LastUsedView : UserControl
    {
        public LastUsedView()
        {
            InitializeComponent();
            GridView.IsVisibleChanged += GridView_IsVisibleChanged;
        }

        private void GridView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool showView)
            {
                if (showView)
                {
                    // Binds only when unbound, so repeated visible events keep the existing
                    // binding.
                    if (GridView.ItemsSource == null)
                    {
                        GridView.ItemsSource = Globals.Instance.UserConfig.RecentFiles;
                    }
                }
                else
                {
                    // The pattern match already rejects null; a source of any other type skips the
                    // cleanup but is still unbound below.
                    if (GridView.ItemsSource != null && GridView.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ConfigFileItem> itemsSource)
                    {
                        //Get each expender pane to clean up resources
                        foreach (ConfigFileItem fileItem in itemsSource.ToList())
                        {
                            // ContainerFromItem gives null for rows that have no generated
                            // container, so only realised rows have controls to clean up.
                            GridViewRow row = GridView.ItemContainerGenerator.ContainerFromItem(fileItem) as GridViewRow;
                            if (row != null)
                            {
                                DeckControl deckControl = row.FindChildByType<DeckControl>();
                                // Sections are walked only when the config, deck and sections
                                // chain is non-null and holds at least one section.
                                if (deckControl != null && fileItem.Config?.Deck?.Sections?.Any() == true)
                                {
                                    foreach (var section in fileItem.Config.Deck.Sections)
                                    {
                                        DeckSectionControl sectionControl = deckControl.GetSectionControl(section, false);
                                        if (sectionControl != null && sectionControl.ContentItem != null)
                                        {
                                            sectionControl.ContentItem.Dispose();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Unbinding comes after the loop because the row containers are found through
                    // the current binding; clearing it first would leave no rows to search.
                    GridView.ItemsSource = null;
                }
            }
        }

        private void LastUsedFile_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            if (sender is RadGridView gridView)
            {
                // SelectedItem is preferred; if it is not a ConfigFileItem, the first added item
                // is tried, and a null AddedItems gives null, so nothing happens.
                ConfigFileItem selectedItem = gridView.SelectedItem as ConfigFileItem ?? e.AddedItems?.FirstOrDefault() as ConfigFileItem;
                if (selectedItem != null)
                {
                    // With any other DataContext type no file is opened, but the selection reset
                    // is still scheduled.
                    if (DataContext is MainWindowViewModel viewmodel_mainWindow)
                    {
                        viewmodel_mainWindow.OpenAssistConfigFile(selectedItem, false);
                    }
                    else if (DataContext is MainStarterWindowViewModel viewmodel_mainStarterWindow)
                    {
                        viewmodel_mainStarterWindow.OpenAssistConfig(selectedItem);
                    }

                    // The continuation runs off the UI thread after the one-second delay, so the
                    // grid changes are sent back through the application dispatcher.
                    Task.Delay(new TimeSpan(0, 0, 1)).ContinueWith(o =>
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            gridView.Select(null);
                            gridView.SelectedItem = null;
                            if (gridView.CurrentCell != null)
                            {
                                gridView.CurrentCell.IsCurrent = false;
                            }
                        });
                    });
                }
            }
        }
    }
}
