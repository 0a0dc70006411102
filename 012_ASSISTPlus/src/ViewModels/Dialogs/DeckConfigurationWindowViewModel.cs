using System.ComponentModel;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware.Deck;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the deck configuration window: the deck and the section being edited.
    /// </summary>
    public class DeckConfigurationWindowViewModel : LabwareConfigurationWindowViewModel<Deck>, INotifyPropertyChanged
    {
        #region Fields

        private Section _selectedSection;

        #endregion

        #region Constructor

        public DeckConfigurationWindowViewModel(Deck deck) : base(deck)
        {
            AddSectionCommand = new RelayCommand(AddSection);
            DeleteSectionCommand = new RelayCommand(DeleteSection, obj => SelectedSection != null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The section whose values are shown; selected in the list or on the deck drawing.
        /// </summary>
        public Section SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                if (Equals(_selectedSection, value))
                {
                    return;
                }

                _selectedSection = value;
                OnPropertyChanged(nameof(SelectedSection));
            }
        }

        public ICommand AddSectionCommand { get; }

        public ICommand DeleteSectionCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a section with the deck's section depth and selects it.
        /// </summary>
        private void AddSection(object obj)
        {
            var section = new Section
            {
                Name = (Component.Sections.Count + 1).ToString(),
                Depth = Component.SectionDepth
            };
            Component.Sections.Push(section);
            SelectedSection = section;
        }

        private void DeleteSection(object obj)
        {
            Component.Sections.Remove(SelectedSection);
            SelectedSection = null;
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
