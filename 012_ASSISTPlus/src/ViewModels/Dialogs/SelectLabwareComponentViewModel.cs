using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the labware selection window. It offers one list per labware kind and reports
    /// the chosen element through DoClose; the caller reads SelectedElement and closes the window.
    /// </summary>
    public class SelectLabwareComponentViewModel : INotifyPropertyChanged
    {
        #region Fields

        private LabwareBase _selectedElement;
        private bool _showOnlyValid;

        #endregion

        #region Constructor

        /// <summary>
        /// selected is the element in use, preselected in its list; showOnlyValid starts the list
        /// with only the elements whose IsValid is set.
        /// </summary>
        public SelectLabwareComponentViewModel(LabwareBase selected, bool showOnlyValid, params SelectableLabwareComponent[] components)
        {
            _showOnlyValid = showOnlyValid;
            Components = new ObservableCollection<SelectableLabwareComponent>(components);
            foreach (SelectableLabwareComponent component in Components)
            {
                component.Parent = this;
            }

            // The equal element of the lists, not the placed object itself, which is disposed
            // when the choice is placed.
            SelectedElement = Components.SelectMany(c => c.Items).FirstOrDefault(i => i.Equals(selected));

            SelectCommand = new RelayCommand(obj => DoClose?.Invoke(this, true), obj => SelectedElement != null);
            CancelCommand = new RelayCommand(obj => CloseBackstages());
        }

        #endregion

        #region Events

        /// <summary>
        /// true: the selected element is taken; false: the selection is cancelled.
        /// </summary>
        public event EventHandler<bool> DoClose;

        #endregion

        #region Properties

        public ObservableCollection<SelectableLabwareComponent> Components { get; }

        /// <summary>
        /// The chosen element; choosing it in one list clears the selection of the others.
        /// </summary>
        public LabwareBase SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                if (Equals(_selectedElement, value))
                {
                    return;
                }

                _selectedElement = value;
                foreach (SelectableLabwareComponent component in Components)
                {
                    component.OnPropertyChanged(nameof(SelectableLabwareComponent.SelectedItem));
                }
                OnPropertyChanged(nameof(SelectedElement));
            }
        }

        /// <summary>
        /// Hides the elements that do not fit (IsValid false).
        /// </summary>
        public bool ShowOnlyValid
        {
            get { return _showOnlyValid; }
            set
            {
                if (_showOnlyValid == value)
                {
                    return;
                }

                _showOnlyValid = value;
                foreach (SelectableLabwareComponent component in Components)
                {
                    component.OnPropertyChanged(nameof(SelectableLabwareComponent.Items));
                }
                OnPropertyChanged(nameof(ShowOnlyValid));
            }
        }

        public ICommand SelectCommand { get; }

        public ICommand CancelCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the selection without a result (close button of the window's banner).
        /// </summary>
        public void CloseBackstages()
        {
            DoClose?.Invoke(this, false);
        }

        #endregion

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// One kind of labware offered for selection: a header (resource key), its elements and
        /// their type.
        /// </summary>
        public class SelectableLabwareComponent : INotifyPropertyChanged
        {
            private readonly List<LabwareBase> _items;

            /// <summary>
            /// items may be null (e.g. no valid tips without a pipette): the list stays empty.
            /// </summary>
            public SelectableLabwareComponent(string headerKey, IEnumerable<LabwareBase> items, Type labwareType)
            {
                HeaderKey = headerKey;
                _items = items?.ToList() ?? new List<LabwareBase>();
                LabwareType = labwareType;
            }

            internal SelectLabwareComponentViewModel Parent { get; set; }

            public string HeaderKey { get; }

            public string Header => HeaderKey.GetLocalizedString();

            public Type LabwareType { get; }

            /// <summary>
            /// The elements shown; with ShowOnlyValid only those that fit.
            /// </summary>
            public IEnumerable<LabwareBase> Items => Parent?.ShowOnlyValid == true ? _items.Where(i => i.IsValid).ToList() : _items;

            /// <summary>
            /// This list's element equal to the parent's SelectedElement, otherwise null.
            /// </summary>
            public LabwareBase SelectedItem
            {
                get { return _items.FirstOrDefault(i => i.Equals(Parent?.SelectedElement)); }
                set
                {
                    // Clearing one list (as the others are cleared) must not drop the selection.
                    if (value != null && Parent != null)
                    {
                        Parent.SelectedElement = value;
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
