/*
 * Backs the starter window: it fills an image collection from files in the Images/StarterScreen
 * folder under the working directory. It also exposes commands that create a new configuration
 * from a template or open an existing one through Globals.Instance. When either call reports
 * success, the view model shows one shared MainWindow, copies the starter window's state onto it
 * and closes the starter window. The owning view must therefore set the Window property before any
 * command runs. Property setters raise PropertyChanged only when the value actually changes.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.ViewModels
{
    [Serializable]
    public class MainStarterWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created on first use by OpenMainWindow and reused afterwards, so repeated opens show the
        /// same window instance.
        /// </summary>
        private MainWindow _mainWindow;

        /// <summary>
        /// OpenMainWindow reads this window's WindowState, and a successful open or create closes
        /// it, so it must not be null by then.
        /// </summary>
        private RadWindow _window;
        public RadWindow Window
        {
            get { return _window; }
            set
            {
                // Equal values return early, so bindings are not notified of non-changes; the
                // other setters follow the same pattern.
                if (object.Equals(_window, value))
                    return;
                _window = value;
                this.OnPropertyChanged("Window");
            }
        }

        private ICommand _configOpendCommand;
        public ICommand ConfigOpendCommand
        {
            get { return _configOpendCommand; }
            private set
            {
                if (object.Equals(_configOpendCommand, value))
                    return;
                _configOpendCommand = value;
                this.OnPropertyChanged("ConfigOpendCommand");
            }
        }

        private ICommand _createPDFCommand;
        public ICommand CreatePDFCommand
        {
            get { return _createPDFCommand; }
            private set
            {
                if (object.Equals(_createPDFCommand, value))
                    return;
                _createPDFCommand = value;
                this.OnPropertyChanged("CreatePDFCommand");
            }
        }

        private ICommand _showTemplateOptionsCommand;
        public ICommand ShowTemplateOptionsCommand
        {
            get { return _showTemplateOptionsCommand; }
            private set
            {
                if (object.Equals(_showTemplateOptionsCommand, value))
                    return;
                _showTemplateOptionsCommand = value;
                this.OnPropertyChanged("ShowTemplateOptionsCommand");
            }
        }

        private ObservableCollection<ImagePath> _images = new ObservableCollection<ImagePath>();
        public ObservableCollection<ImagePath> Images
        {
            get { return _images; }
            private set
            {
                if (object.Equals(_images, value))
                    return;
                _images = value;
                this.OnPropertyChanged("Images");
            }
        }

        private ObservableCollection<ImageSource> _images2 = new ObservableCollection<ImageSource>();
        public ObservableCollection<ImageSource> Images2
        {
            get { return _images2; }
            private set
            {
                if (object.Equals(_images2, value))
                    return;
                _images2 = value;
                this.OnPropertyChanged("Images2");
            }
        }

        public bool ShowLogo => true;

        /// <summary>
        /// Templates of the New view: an empty application, then one for each deck of the library
        /// </summary>
        public IEnumerable<AssistConfigTemplate> Templates =>
            new[] { new AssistConfigTemplate() }.Concat(Globals.Instance.Library.Decks.Select(d => new AssistConfigTemplate { Deck = d })).ToList();

        public MainStarterWindowViewModel()
        {
            // Bound to the one-argument overload, which always opens without cloning.
            ConfigOpendCommand = new RelayCommand(new Action<object>(OpenAssistConfig));
            ShowTemplateOptionsCommand = new RelayCommand(CreateNewAssistConfig);

            InitImages();
        }

        public void InitImages()
        {
            #region Images
            // File enumeration runs on a thread-pool thread, and each add is marshalled to the UI
            // thread because Images is an ObservableCollection that bindings watch.
            Task.Run(() =>
            {
                var path = Path.Combine(Environment.CurrentDirectory, "Images", "StarterScreen");
                var validExtensions = new[]
                {
                ".bmp",".jpeg",".jpg",".png"
            };

                // Extensions are lower-cased before the match, so "logo.PNG" is kept while
                // "notes.txt" is dropped.
                var files = Directory.GetFiles(path, ".")
                    .Where(s => validExtensions.Contains(Path.GetExtension(s).ToLower()));
                foreach (var file in files)
                {
                    // Invoke blocks this background loop until the UI thread has added the item,
                    // so images arrive in enumeration order.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var image = new ImagePath() { Path = file };
                        this.Images.Add(image);
                    });
                }
            });
            #endregion
        }

        /// <summary>
        /// A non-template argument becomes null before it is handed on; if the result is false, the
        /// starter window stays open.
        /// </summary>
        public async void CreateNewAssistConfig(object obj)
        {
            if (await Globals.Instance.CreateNewAssistConfig(obj as AssistConfigTemplate))
            {
                this.OpenMainWindow();
                this.Window.Close();
            }
        }

        public void OpenMainWindow()
        {
            if (_mainWindow == null)
            {
                _mainWindow = new MainWindow()
                {
                    DataContext = new MainWindowViewModel(),
                };
            }

            _mainWindow.Show();

            // Carries over the starter window's state after Show; for example, a maximized starter
            // window yields a maximized main window.
            if (_mainWindow.WindowState != Window.WindowState)
                _mainWindow.WindowState = Window.WindowState;
        }

        public async void OpenAssistConfig(object obj)
        {
            if (await Globals.Instance.OpenAssistConfig(obj as ConfigFileItem, false))
            {
                this.OpenMainWindow();
                this.Window.Close();
            }
        }

        /// <summary>
        /// Same flow as the one-argument overload, but lets the caller pass the clone flag through.
        /// </summary>
        public async void OpenAssistConfig(object obj, bool clone)
        {
            if (await Globals.Instance.OpenAssistConfig(obj as ConfigFileItem, clone))
            {
                this.OpenMainWindow();
                this.Window.Close();
            }
        }

        /// <summary>
        /// Keeps subscribers out of serialization of this serializable class.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
