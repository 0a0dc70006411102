using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utils;
using ASSIST_Plus.Validation.Rules.Result;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the step validation error window: the failed rules of one step, each with the
    /// settings tab it belongs to.
    /// </summary>
    public class StepValidationErrorViewModel : INotifyPropertyChanged
    {
        #region Properties

        private Step _step;

        /// <summary>
        /// The step whose failed rules are shown. A step of the current configuration is
        /// validated again first, so no delayed validation is missed.
        /// </summary>
        public Step Step
        {
            get { return _step; }
            set
            {
                _step = value;
                if (_step != null && Globals.Instance.CurrentConfig?.Steps?.Contains(_step) == true)
                {
                    _step.ValidateStepTabs();
                }

                ValidationErrors = new ObservableCollection<KeyValuePair<StepAttributeGroupTypes, RuleResult>>(
                    _step?.StepValidation?
                        .Where(v => v.Value != null)
                        .SelectMany(v => v.Value.OfType<RuleResult>().Select(r => new KeyValuePair<StepAttributeGroupTypes, RuleResult>(v.Key, r)))
                    ?? Enumerable.Empty<KeyValuePair<StepAttributeGroupTypes, RuleResult>>());
                OnPropertyChanged(nameof(Step));
            }
        }

        private ObservableCollection<KeyValuePair<StepAttributeGroupTypes, RuleResult>> _validationErrors =
            new ObservableCollection<KeyValuePair<StepAttributeGroupTypes, RuleResult>>();

        /// <summary>
        /// The failed rules by tab; their ErrorMessage is a localisation key.
        /// </summary>
        public ObservableCollection<KeyValuePair<StepAttributeGroupTypes, RuleResult>> ValidationErrors
        {
            get { return _validationErrors; }
            private set
            {
                _validationErrors = value;
                OnPropertyChanged(nameof(ValidationErrors));
                OnPropertyChanged(nameof(HasErrors));
            }
        }

        public bool HasErrors => ValidationErrors.Any();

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
