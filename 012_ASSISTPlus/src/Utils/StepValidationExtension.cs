namespace ASSIST_Plus.Utils
{
    using ASSIST_Plus.Attribute;
    using ASSIST_Plus.Library.PipettingHeights;
    using ASSIST_Plus.Library.Steps;
    using ASSIST_Plus.Logging;
    using ASSIST_Plus.Utility;
    using ASSIST_Plus.Utility.EventArgs;
    using ASSIST_Plus.Validation.Rules.Result;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Enums = ASSIST_Plus.Library.Steps.Enums;
    using Validation = ASSIST_Plus.Validation;

    /// <summary>
    /// Debounces step validation: a change is recorded per (step, value type) and validated on the
    /// UI thread once no new change for that key has arrived for _delay.
    /// </summary>
    public static class StepValidationExtension
    {
        private static readonly TimeSpan _delay;
        /// <summary>
        /// Key is the step and the changed value type; value is the time of the most recent
        /// request, so repeated requests only push the time forward.
        /// </summary>
        private static readonly ConcurrentDictionary<(Step, Enums.StepAttributeValueTypes), DateTime> _validationCalls;

        static StepValidationExtension()
        {
            _delay = TimeSpan.FromMilliseconds(200);
            _validationCalls = new ConcurrentDictionary<(Step, Enums.StepAttributeValueTypes), DateTime>();

            // Background loop started once per process; it never ends, so an exception is logged
            // and shown, and polling continues.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        var current = DateTime.Now;

                        // Only entries untouched for longer than _delay are due. Example: a
                        // request at 10.000 s and polling at 10.150 s leaves it queued; polling at
                        // 10.250 s picks it up.
                        var lastValidCalls = _validationCalls.Where(x => current - x.Value > _delay).ToList();

                        if (lastValidCalls.Any())
                        {
                            // Oldest requests are processed first so validations run in the order
                            // the changes settled.
                            foreach (KeyValuePair<(Step, Enums.StepAttributeValueTypes), DateTime> element in lastValidCalls.OrderBy(x => x.Value))
                            {
                                // Invoke blocks this loop until the UI thread finishes, so
                                // validation never overlaps with the next poll.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // validate manual even if only 1 step exist after execute, to allow incubator time check to trigger
                                    if (Globals.Instance.CurrentConfig.Steps.Contains(element.Key.Item1))
                                    {
                                        // Steps no longer in the current config are skipped but
                                        // still removed from the queue.
                                        Validate(element.Key.Item1, element.Key.Item2);
                                    }

                                    // Removes the key even if it was re-requested meanwhile; a
                                    // newer request arriving during Invoke is dropped with it.
                                    _ = _validationCalls.TryRemove(element.Key, out _);
                                    // Validation results can change whether commands may execute,
                                    // so WPF is told to re-query CanExecute.
                                    CommandManager.InvalidateRequerySuggested();
                                });
                            }
                        }

                        // check delay
                        await Task.Delay(_delay);
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e, LogMessage.VALIDATION_ErrorOccured);

                        _ = Globals.Instance.ShowError(null, new ErrorKeyEventArgs("Validation_ErrorOccured", false, true, false, null));

                        await Task.Delay(_delay);
                    }
                }
                // ReSharper disable once FunctionNeverReturns
            });
        }

        /// <summary>
        ///     Validates the given tabs of the step.
        /// </summary>
        /// <param name="step">The Step</param>
        /// <param name="tabs">The tabs to re-validate</param>
        public static async void ValidateStepTabs(this Step step, params Enums.StepAttributeGroupTypes[] tabs)
        {
            // A null or empty tab list means all tabs of the step are validated.
            if (tabs.IsNullOrEmpty())
            {
                // invalidate all tabs´
                tabs = step.GetStepTabs().ToArray();
            }

            List<Enums.StepAttributeGroupTypes> validateTabs = new List<Enums.StepAttributeGroupTypes>(tabs);

            // when filling data is reset (after dll update o f.E.)
            // reset filling information from step without deletion
            if (Globals.Instance.CurrentConfig.FillingStateInformation.IsNullOrEmpty())
            {
                // Filling information is rebuilt from this step; other steps only need
                // revalidation, not a rebuild.
                step.UpdateStepFillings(Globals.Instance.CurrentConfig);

                // revalidate tabs of all steps, because of filling level needed for validation of heights
                if (!Globals.Instance.CurrentConfig.FillingStateInformation.IsNullOrEmpty())
                {
                    validateTabs.Add(Enums.StepAttributeGroupTypes.Volume);

                    foreach (Step s in Globals.Instance.CurrentConfig.Steps)
                    {
                        if (!step.Equals(s))
                        {
                            // Each call re-enters this method for one tab; the fillings are now
                            // set, so the rebuild branch is skipped there.
                            s.ValidateStepTabs(Enums.StepAttributeGroupTypes.Volume);
                        }
                    }
                }
            }

            // Checks the caller's tabs, not validateTabs, so Volume added by the filling rebuild
            // does not trigger the mix tabs.
            if (tabs.Contains(Enums.StepAttributeGroupTypes.Volume))
            {
                // recalc during Validation
                if (!tabs.Contains(Enums.StepAttributeGroupTypes.SourceMix))
                {
                    // The mix tabs check the mix volume against the filling levels and are
                    // validated with the volumes.
                    validateTabs.Add(Enums.StepAttributeGroupTypes.SourceMix);
                }

                if (!tabs.Contains(Enums.StepAttributeGroupTypes.TargetMix))
                {
                    validateTabs.Add(Enums.StepAttributeGroupTypes.TargetMix);
                }
            }

            // Duplicates from the caller or from the additions above are removed so no tab is
            // checked twice.
            validateTabs = validateTabs.Distinct().ToList();

            foreach (Enums.StepAttributeGroupTypes t in validateTabs)
            {
                // Item2 of the engine result is not used here.
                Tuple<IEnumerable<RuleResult>, bool> result = Validation.Engine.Check(step, Globals.Instance.CurrentConfig, t);
                step.SetStepValidation(t, result.Item1.ToList());
            }

            // update host OR button (better update internal on savement)
            Globals.Instance.InvokePropertyChanged(nameof(Globals.CurrentConfigValid));
        }

        /// <summary>
        ///     Checks the step validation - with storing recently called functions.
        /// </summary>
        /// <param name="step">The Step.</param>
        /// <param name="valueTypes">The flags to mark changed values.</param>
        public static void ValidateStepTabs(this Step step, Enums.StepAttributeValueTypes valueTypes)
        {
            // Only records or refreshes the request time; the actual validation happens later in
            // the background loop.
            _validationCalls[(step, valueTypes)] = DateTime.Now;
        }

        /// <summary>
        ///     Checks the step parameters - better use Async Version, but not compatible with UI, because of 2 threads
        ///     Warn: synchronous blocking version, could lead into BlockingError
        /// </summary>
        /// <param name="step">The Step.</param>
        /// <param name="valueTypes">The flags to mark changed values.</param>
        private static void Validate(this Step step, Enums.StepAttributeValueTypes valueTypes)
        {
            var specialTabCalls = new List<Enums.StepAttributeGroupTypes>();

            // Value types without the attribute trigger no validation at all.
            var x = valueTypes.GetAttribute<Library.Steps.Enums.Attributes.StepAttributeValueTypesAttribute>();
            if (x is not null)
            {
                // validate additional tabs?
                if (x.ValidationTabs.Any())
                {
                    // A selection is validated under the tab the step shows for it (Dilute: Waste,
                    // Mix: Source), so its messages land where they are shown.
                    var selectionTab = step.GetStepTabs().FirstOrDefault(t => t == Enums.StepAttributeGroupTypes.Source || t == Enums.StepAttributeGroupTypes.Waste);
                    specialTabCalls.AddRange(x.ValidationTabs.Select(t => t == Enums.StepAttributeGroupTypes.Target && selectionTab != Enums.StepAttributeGroupTypes.Unknown ? selectionTab : t));
                }

                // validate steps volumes?
                if (x.RecalculateVolumes)
                {
                    // Fillings are updated before the tabs are validated below, since volume
                    // validation reads the filling levels.
                    step.UpdateStepFillings(Globals.Instance.CurrentConfig);
                    specialTabCalls.Add(Enums.StepAttributeGroupTypes.Volume); // reqiured, cause fillings could change because of volume differences?
                }

                // recalculate heights?
                if (x.RecalculateHeights)
                {
                    // Heights are recalculated before the tab validation at the end of this
                    // method.
                    HeightCalculationHelper.CalculateStepHeights(step, Globals.Instance.CurrentConfig, valueTypes);
                }

                // validate all steps?
                if (x.ValidateAllSteps && Globals.Instance.CurrentConfig is not null)
                {
                    foreach (Step s in Globals.Instance.CurrentConfig.Steps)
                    {
                        if (!step.Equals(s))
                        {
                            // Other steps are revalidated immediately, not through the debounce
                            // queue.
                            s.ValidateStepTabs(Enums.StepAttributeGroupTypes.Volume);
                        }
                    }
                }
            }

            // All requested tabs are validated in one call so that call can add the dependent
            // height tabs and remove duplicates.
            if (specialTabCalls.Any())
            {
                step.ValidateStepTabs(specialTabCalls.ToArray());
            }
        }
    }
}
