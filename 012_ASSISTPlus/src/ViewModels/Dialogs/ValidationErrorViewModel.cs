using System.Collections.ObjectModel;
using System.ComponentModel;
using ASSIST_Plus.Validation.Rules.Result;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the validation error window: the failed rules of the labware being edited.
    /// LabwareComponentConfigContainer hands over a fresh collection on every check.
    /// </summary>
    public class ValidationErrorViewModel : INotifyPropertyChanged
    {
        #region Properties

        private ObservableCollection<RuleResult> _validationErrors = new ObservableCollection<RuleResult>();

        /// <summary>
        /// The failed rules; their ErrorMessage is a localisation key.
        /// </summary>
        public ObservableCollection<RuleResult> ValidationErrors
        {
            get { return _validationErrors; }
            set
            {
                _validationErrors = value;
                OnPropertyChanged(nameof(ValidationErrors));
            }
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
