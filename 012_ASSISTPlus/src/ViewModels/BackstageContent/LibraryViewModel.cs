using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Themes;
using ASSIST_Plus.Utility.Enums;
using ASSIST_Plus.ViewModels.Dialogs;
using ASSIST_Plus.Views.Dialogs;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.ViewModels.BackstageContent
{
    /// <summary>
    /// View model of the library backstage: the labware lists of the library and the commands that
    /// create, edit, copy, delete and import labware. Plates, decks, reservoirs and tube holders
    /// are edited in their configuration windows, which save through the library.
    /// </summary>
    public class LibraryViewModel : INotifyPropertyChanged
    {
        #region Fields

        private int _librarySelectedBackstageIndex = (int)LibraryBackstageItemIndex.Lib_Plate;

        #endregion

        #region Constructor

        public LibraryViewModel()
        {
            ImportCommand = new RelayCommand(Import);
            CreateNewCommand = new RelayCommand(CreateNew);
            // Supplied labware is not changed in place; a copy of it can be edited.
            EditCommand = new RelayCommand(Edit, obj => IsConfigurable(obj) && ((LabwareBase)obj).IsIxveren == false);
            CopyCommand = new RelayCommand(Copy, IsConfigurable);
            DeleteCommand = new RelayCommand(Delete, IsConfigurable);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The page of the library backstage, a <see cref="LibraryBackstageItemIndex"/>.
        /// </summary>
        public int LibrarySelectedBackstageIndex
        {
            get { return _librarySelectedBackstageIndex; }
            set
            {
                if (_librarySelectedBackstageIndex == value)
                {
                    return;
                }

                _librarySelectedBackstageIndex = value;
                OnPropertyChanged(nameof(LibrarySelectedBackstageIndex));
            }
        }

        public Library.Library Library => Globals.Instance.Library;

        public ICommand ImportCommand { get; }

        /// <summary>
        /// Parameter: the labware type (Plate, Deck, Reservoir, Tubeholder).
        /// </summary>
        public ICommand CreateNewCommand { get; }

        /// <summary>
        /// Parameter of this and the following commands: the labware selected in the list.
        /// </summary>
        public ICommand EditCommand { get; }

        public ICommand CopyCommand { get; }

        public ICommand DeleteCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Only plates, decks, reservoirs and tube holders have a configuration window.
        /// </summary>
        private static bool IsConfigurable(object obj)
        {
            return obj is Plate || obj is Deck || obj is Reservoir || obj is Tubeholder;
        }

        private void CreateNew(object obj)
        {
            Type type = obj as Type;
            if (type == typeof(Plate))
            {
                OpenConfigurationWindow(new Plate(true));
            }
            else if (type == typeof(Deck))
            {
                OpenConfigurationWindow(new Deck(true));
            }
            else if (type == typeof(Reservoir))
            {
                OpenConfigurationWindow(new Reservoir(true));
            }
            else if (type == typeof(Tubeholder))
            {
                OpenConfigurationWindow(new Tubeholder(true));
            }
        }

        private void Edit(object obj)
        {
            OpenConfigurationWindow((LabwareBase)obj);
        }

        /// <summary>
        /// Opens an unsaved copy ("Name_Copy") of the selected labware.
        /// </summary>
        private void Copy(object obj)
        {
            switch (obj)
            {
                case Plate plate:
                    OpenConfigurationWindow(plate.CreateCopy<Plate>());
                    break;
                case Deck deck:
                    OpenConfigurationWindow(deck.CreateCopy<Deck>());
                    break;
                case Reservoir reservoir:
                    OpenConfigurationWindow(reservoir.CreateCopy<Reservoir>());
                    break;
                case Tubeholder tubeholder:
                    OpenConfigurationWindow(tubeholder.CreateCopy<Tubeholder>());
                    break;
            }
        }

        /// <summary>
        /// Deletes after confirmation; the library refuses supplied labware.
        /// </summary>
        private void Delete(object obj)
        {
            string type = obj.GetType().Name;
            var confirm = new RadConfirmExtended($"Confirm_{type}_Delete_Header", $"Confirm_{type}_Delete_Text");
            confirm.ShowDialogExtended();
            if (confirm.DialogResult == true)
            {
                Globals.Instance.Library.Delete((ILabwareComponent)obj);
            }
        }

        /// <summary>
        /// Reads labware files and saves them into the user library. The root element of a file
        /// names its labware type; the library checks the name when saving.
        /// </summary>
        private void Import(object obj)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "XML (*.xml)|*.xml",
                Multiselect = true
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            foreach (string file in dialog.FileNames)
            {
                ILabwareComponent component = null;
                try
                {
                    string rootName;
                    using (XmlReader reader = XmlReader.Create(file))
                    {
                        reader.MoveToContent();
                        rootName = reader.LocalName;
                    }

                    switch (rootName)
                    {
                        case nameof(Plate):
                            component = LoadLabware<Plate>(file);
                            break;
                        case nameof(Deck):
                            component = LoadLabware<Deck>(file);
                            break;
                        case nameof(Reservoir):
                            component = LoadLabware<Reservoir>(file);
                            break;
                        case nameof(Tubeholder):
                            component = LoadLabware<Tubeholder>(file);
                            break;
                        case nameof(Pipette):
                            component = LoadLabware<Pipette>(file);
                            break;
                        case nameof(Tip):
                            component = LoadLabware<Tip>(file);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, LogMessage.COMMON_Error);
                }

                if (component != null)
                {
                    Globals.Instance.Library.Save(component);
                }
                else
                {
                    Logger.Write(LogLevel.Warning, LogMessage.CONFIG_NotExisting, nameof(Import), formatParameter: file);
                }
            }
        }

        private static T LoadLabware<T>(string file) where T : class, ILabwareComponent
        {
            return LabwareBase.LoadItem(file, out T component) ? component : null;
        }

        /// <summary>
        /// Shows the configuration window of the labware; it saves or reverts the labware itself.
        /// </summary>
        private void OpenConfigurationWindow(LabwareBase component)
        {
            RadWindow window;
            switch (component)
            {
                case Plate plate:
                    window = new PlateConfigurationWindow { DataContext = new PlateConfigurationWindowViewModel(plate) };
                    break;
                case Deck deck:
                    window = new DeckConfigurationWindow { DataContext = new DeckConfigurationWindowViewModel(deck) };
                    break;
                case Reservoir reservoir:
                    window = new ReservoirConfigurationWindow { DataContext = new ReservoirConfigurationWindowViewModel(reservoir) };
                    break;
                case Tubeholder tubeholder:
                    window = new TubeholderConfigurationWindow { DataContext = new TubeholderConfigurationWindowViewModel(tubeholder) };
                    break;
                default:
                    return;
            }

            window.ShowDialogExtended();
        }

        #endregion

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
