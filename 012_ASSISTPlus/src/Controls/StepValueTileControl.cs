/*
 * Shows one step setting as a drop-down list and writes the chosen entry back into the step. The
 * Step comes from the DataContext, and the group and value keys pick the setting through
 * GetValueGroup and GetValueItem. That lookup is repeated when either key changes, on Loaded, and
 * when the template list loads. When StepValue changes, the DropDownValueAttribute of the
 * setting's type supplies the allowed values and the default. For custom lists, the choices are
 * built from the step type's tip-change dictionary. The private SetValue is the shared path in
 * both directions: it selects the matching list item and stores the matching attribute value in
 * the step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Helper;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Zur Darstellung von Methodeneinstellungen
    /// </summary>
    public class StepValueTileControl : UserControl, IDisposable, IExtendedLifecycle, INotifyPropertyChanged
    {
        #region Public Fields

        /// <summary>
        /// Holds the setting that is shown. Its change callback reads the drop-down attribute and
        /// brings the list selection in line with the stored value.
        /// </summary>
        public static readonly DependencyProperty StepValueProperty
            = DependencyProperty.Register("StepValue",
                                          typeof(StepAttributeValue),
                                          typeof(StepValueTileControl),
                                          new PropertyMetadata(OnStepValueChanged));

        /// <summary>
        /// Group key for the setting. A change re-resolves StepValue only when both keys have
        /// values and the DataContext is a Step.
        /// </summary>
        public static readonly DependencyProperty StepAttributeGroupProperty
           = DependencyProperty.Register(nameof(StepAttributeGroup),
                                         typeof(StepAttributeGroupTypes?),
                                         typeof(StepValueTileControl),
                                         new PropertyMetadata(null, OnStepAttributeGroupChanged));

        /// <summary>
        /// Value key inside the group. It uses the same lookup as StepAttributeGroup, so whichever
        /// key is set second completes the pair.
        /// </summary>
        public static readonly DependencyProperty StepAttributeValueProperty
           = DependencyProperty.Register(nameof(StepAttributeValue),
                                         typeof(StepAttributeValueTypes?),
                                         typeof(StepValueTileControl),
                                         new PropertyMetadata(null, OnStepAttributeValueChanged));

        /// <summary>
        /// Read only in OnStepValueChanged, where null allows the list to be synced when the first
        /// StepValue arrives.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value",
                                          typeof(string),
                                          typeof(StepValueTileControl));

        public static readonly DependencyProperty OrientationProperty
            = DependencyProperty.Register("Orientation",
                                          typeof(Orientation),
                                          typeof(StepValueTileControl));

        public static readonly DependencyProperty NoHeaderProperty
            = DependencyProperty.Register("NoHeader",
                                          typeof(bool),
                                          typeof(StepValueTileControl));

        /// <summary>
        /// When true, the choices come from the tip-change dictionary (SetCustomList), and
        /// conversions go through TipChangeAttributeHelper instead of plain localization.
        /// </summary>
        public static readonly DependencyProperty IsCustomListProperty
            = DependencyProperty.Register("IsCustomList",
                                          typeof(bool),
                                          typeof(StepValueTileControl));

        #endregion

        public StepValueTileControl()
        {
            // Lets the style for this type supply the template that has to contain the
            // stepValueList part.
            DefaultStyleKey = typeof(StepValueTileControl);
        }

        #region Public Properties

        public StepAttributeValue StepValue
        {
            get => GetValue(StepValueProperty) as StepAttributeValue;
            set
            {
                SetValue(StepValueProperty, value);
                // Bindings write the dependency property directly and skip this setter, so
                // PropertyChanged here is raised only for assignments made in code.
                OnPropertyChanged(nameof(StepValue));
            }
        }

        public StepAttributeGroupTypes? StepAttributeGroup
        {
            get => (StepAttributeGroupTypes?)GetValue(StepAttributeGroupProperty);
            set
            {
                if (StepAttributeGroup == value)
                {
                    return;
                }

                SetValue(StepAttributeGroupProperty, value);
                OnPropertyChanged(nameof(StepAttributeGroup));
            }
        }

        public StepAttributeValueTypes? StepAttributeValue
        {
            get => (StepAttributeValueTypes?)GetValue(StepAttributeValueProperty);
            set
            {
                if (StepAttributeValue == value)
                {
                    return;
                }

                SetValue(StepAttributeValueProperty, value);
                OnPropertyChanged(nameof(StepAttributeValue));
            }
        }

        public string Value
        {
            get => GetValue(ValueProperty) as string;
            set
            {
                if (Value == value)
                {
                    return;
                }

                SetValue(ValueProperty, value);
                OnPropertyChanged(nameof(Value));
            }
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set
            {
                if (Orientation != value)
                {
                    SetValue(OrientationProperty, value);
                }

                // Unlike Value, this raises PropertyChanged on every assignment, even when the
                // value is unchanged.
                OnPropertyChanged((nameof(Orientation)));
            }
        }

        public bool NoHeader
        {
            get => (bool)GetValue(NoHeaderProperty);
            set
            {
                if (NoHeader != value)
                {
                    SetValue(NoHeaderProperty, value);
                }

                OnPropertyChanged((nameof(NoHeader)));
            }
        }

        /// <summary>
        /// Set from the StepValue's type in OnStepValueChanged. SetCustomList,
        /// ConvertToAttributeValue and StepValueList_Loaded read it.
        /// </summary>
        private DropDownValueAttribute _dropDownValueAttribute;
        /// <summary>
        /// Holds the localized choices built by SetCustomList. A new list is created on each
        /// rebuild, so the reference check in CustomList raises PropertyChanged every time.
        /// </summary>
        private List<string> _customList;

        public DropDownValueAttribute DropDownValueAttribute
        {
            get => _dropDownValueAttribute;
            set
            {
                if (Equals(_dropDownValueAttribute, value))
                {
                    return;
                }

                _dropDownValueAttribute = value;
                OnPropertyChanged(nameof(DropDownValueAttribute));
            }
        }

        public bool IsCustomList
        {
            get => (bool)GetValue(IsCustomListProperty);
            set
            {
                if (IsCustomList == value)
                {
                    return;
                }

                SetValue(IsCustomListProperty, value);
                OnPropertyChanged(nameof(IsCustomList));
            }
        }

        public List<string> CustomList
        {
            get => _customList;
            private set
            {
                if (Equals(_customList, value))
                {
                    return;
                }

                _customList = value;
                OnPropertyChanged(nameof(CustomList));
            }
        }

        #endregion

        #region Private Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The list is found by part name. If the template has no such part, no handlers are
            // attached and a selection never reaches the step.
            if (GetTemplateChild("stepValueList") is RadListBox stepValueList)
            {
                stepValueList.Loaded += StepValueList_Loaded;
                stepValueList.SelectionChanged += StepValueList_SelectionChanged;
            }

            // Loaded is subscribed here, so the load logic runs only for a control whose template
            // has been applied.
            Loaded += StepValueTileControl_Loaded;
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich der StepValue ändert
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnStepValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting StepValue to null, as Dispose does, leaves the list and the attribute
            // untouched.
            if (d is StepValueTileControl stepValueTileControl && stepValueTileControl.StepValue != null)
            {
                StepAttributeValue stepAttributeValue = stepValueTileControl.StepValue;
                // The allowed values and the default come from an attribute on the enum member
                // that is the setting's type.
                DropDownValueAttribute dropDownValueAttribute = stepAttributeValue.Type.GetAttribute<DropDownValueAttribute>();

                if (dropDownValueAttribute != null)
                {
                    stepValueTileControl.DropDownValueAttribute = dropDownValueAttribute;

                    // The list is synced for the first StepValue only while Value is null, and
                    // again for every later replacement, when the old value is not null.
                    if (stepValueTileControl.Value == null || e.OldValue != null)
                    {
                        // A stored string wins. An unset setting falls back to the attribute
                        // default, so a null stored value with default X selects X.
                        string selectedValue = stepAttributeValue.GetValue<string>() != null
                                                   ? stepAttributeValue.GetValue<string>()
                                                   : stepValueTileControl.DropDownValueAttribute.DefaultValue;

                        if (stepValueTileControl.IsCustomList)
                        {
                            // Rebuilds the choices first, so selectedValue is searched in the list
                            // for the current step mode.
                            stepValueTileControl.SetCustomList();
                        }

                        if (stepValueTileControl.GetTemplateChild("stepValueList") is RadListBox stepValueList)
                        {
                            // Before the template is applied the part is missing and nothing is
                            // selected here; the Loaded handlers do the sync later.
                            stepValueTileControl.SetValue(stepValueList, selectedValue);
                            return;
                        }
                    }
                }
                else
                {
                    // A setting without a DropDownValueAttribute cannot be shown, and the property
                    // change fails with this exception.
                    throw new NotImplementedException("Wert besitzt kein DropDownValue-Attribut");
                }
            }
        }

        /// <summary>
        /// Does the same lookup as OnStepAttributeValueChanged. A change to one key alone does
        /// nothing until the other key also has a value.
        /// </summary>
        private static void OnStepAttributeGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueTileControl stepValueTileControl)
            {
                if (stepValueTileControl.DataContext is Step step)
                {
                    if (stepValueTileControl.StepAttributeGroup.HasValue)
                    {
                        if (stepValueTileControl.StepAttributeValue.HasValue)
                        {
                            stepValueTileControl.StepValue = step.GetValueGroup(stepValueTileControl.StepAttributeGroup.Value).GetValueItem(stepValueTileControl.StepAttributeValue.Value);
                        }
                    }
                }
            }
        }

        private static void OnStepAttributeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueTileControl stepValueTileControl)
            {
                if (stepValueTileControl.DataContext is Step step)
                {
                    if (stepValueTileControl.StepAttributeGroup.HasValue)
                    {
                        if (stepValueTileControl.StepAttributeValue.HasValue)
                        {
                            stepValueTileControl.StepValue = step.GetValueGroup(stepValueTileControl.StepAttributeGroup.Value).GetValueItem(stepValueTileControl.StepAttributeValue.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen nach dem Laden des Controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void StepValueTileControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Also called with null arguments through IExtendedLifecycle.Loaded, so it must not
            // use sender or e.
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_Start);

            if (DataContext is Step step)
            {
                if (StepAttributeGroup.HasValue)
                {
                    if (StepAttributeValue.HasValue)
                    {
                        // Re-resolves the setting in case the DataContext arrived after the keys.
                        // The assignment runs OnStepValueChanged.
                        StepValue = step.GetValueGroup(StepAttributeGroup.Value).GetValueItem(StepAttributeValue.Value);
                    }
                }
            }

            if (IsCustomList)
            {
                SetCustomList();
                if (GetTemplateChild("stepValueList") is RadListBox stepValueList)
                {
                    // The stored value is converted to display form so that it can be compared
                    // with the list selection, both raw and localized.
                    var displayText = ConvertToDisplayText(StepValue.GetValue<string>());

                    // Because && binds tighter than ||, the value is rewritten when nothing is
                    // selected, or when the selection matches neither the display text nor its
                    // localized form.
                    if (stepValueList.SelectedItem == null
                        || !stepValueList.SelectedItem.Equals(displayText)
                        && !stepValueList.SelectedItem.Equals(displayText.GetLocalizedString()))
                    {
                        SetValue(stepValueList, StepValue.GetValue<string>());
                    }
                }
            }
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_End);
        }

        private void StepValueList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is RadListBox list && e.AddedItems.Count > 0)
            {
                // Only the first newly selected item is used. A pure deselection adds no items and
                // leaves the step unchanged.
                string value = e.AddedItems[0] as string;
                SetValue(list, value);
            }
        }

        /// <summary>
        /// Takes an attribute key, a display text or a localized text. It selects the matching list
        /// item and stores the matching attribute value in StepValue.
        /// </summary>
        private void SetValue(RadListBox stepValueList, string searchItem)
        {
            if (stepValueList != null)
            {
                string selectedItem = null;
                // The step type's tip-change dictionary maps attribute keys to display keys. For
                // example, TipChange_ModeB becomes TipChange_RepeatDispense_ModeB when the
                // dictionary holds that pair.
                var selectEntries = TipChangeAttributeHelper.GetDictionaryEntry((DataContext as Step).Type);
                if (selectEntries != null && selectEntries.ContainsKey(searchItem))
                {
                    searchItem = selectEntries[searchItem];
                }

                // An item matches when it equals the search text as given or in its localized
                // form. The first match wins, and no match leaves selectedItem null.
                foreach (string value in stepValueList.ItemsSource)
                {
                    if (value.Equals(searchItem))
                    {
                        selectedItem = value;
                        break;
                    }
                    if (value.Equals(searchItem.GetLocalizedString()))
                    {
                        selectedItem = value;
                        break;
                    }
                }

                // A changed assignment raises SelectionChanged, which calls this method again with
                // that item. On that second pass the item already equals the selection, so no
                // further assignment happens.
                if (stepValueList.SelectedItem?.Equals(selectedItem) != true)
                {
                    stepValueList.SelectedItem = selectedItem;
                }

                // A matched item is turned back into its attribute value. Without a match the
                // search text itself is stored, so an unknown value is kept rather than cleared.
                var searchItemValue = selectedItem != null ? ConvertToAttributeValue(selectedItem) : searchItem;
                // Writes only when the result differs, so the step is not touched when the display
                // and the stored value already agree.
                if (StepValue.GetValue<string>()?.Equals(searchItemValue) != true)
                {
                    StepValue.SetValue(searchItemValue);
                }
            }
        }

        private void StepValueList_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox stepValueList && StepValue != null)
            {
                if (DataContext is Step step)
                {
                    if (StepAttributeGroup.HasValue)
                    {
                        if (StepAttributeValue.HasValue)
                        {
                            // The step's setting is resolved again before it is read, because the
                            // list can load after the keys or the DataContext have changed.
                            StepValue = step.GetValueGroup(StepAttributeGroup.Value).GetValueItem(StepAttributeValue.Value);
                        }
                    }
                }

                // A null stored value is shown as this default by ConvertToDisplayText.
                string defaultValue = DropDownValueAttribute.DefaultValue;
                string value = StepValue.GetValue<string>();

                SetValue(stepValueList, ConvertToDisplayText(value, defaultValue));

                var members = stepValueList.ChildrenOfType<RadListBoxItem>();
            }
        }

        /// <summary>
        /// Builds an empty list when the DataContext is not a Step or the step type has no
        /// dictionary entry. The result replaces CustomList in either case.
        /// </summary>
        private void SetCustomList()
        {
            if (IsCustomList)
            {
                List<string> list = new List<string>();
                if (DataContext is Step step)
                {
                    var selectEntries = TipChangeAttributeHelper.GetDictionaryEntry(step.Type);
                    if (selectEntries != null)
                    {
                        if (step.Type == StepTypes.RepeatDispense)
                        {
                            // DispenseType false is the repeat (multi) dispense, true the single transfer.
                            if (step?.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<bool>(StepAttributeValueTypes.DispenseType) == false)
                            {
                                // Only one of ModeA and ModeB is offered for each dispense type,
                                // and the one kept points to its repeat-dispense display key.
                                selectEntries.Remove("TipChange_ModeA");
                                if (!selectEntries.ContainsKey("TipChange_ModeB"))
                                {
                                    selectEntries.Add("TipChange_ModeB", "TipChange_RepeatDispense_ModeB");
                                }
                            }
                            else
                            {
                                selectEntries.Remove("TipChange_ModeB");
                                if (!selectEntries.ContainsKey("TipChange_ModeA"))
                                {
                                    selectEntries.Add("TipChange_ModeA", "TipChange_RepeatDispense_ModeA");
                                }
                            }
                        }

                        // The order follows the attribute's Values. Keys missing from the
                        // dictionary or rejected by CheckSpecialCases are dropped, and a missing
                        // attribute gives an empty list.
                        foreach (var value in DropDownValueAttribute?.Values ?? new List<string>())
                        {
                            if (selectEntries.ContainsKey(value) && CheckSpecialCases(step, value))
                            {
                                list.Add(selectEntries[value].GetLocalizedString());
                            }
                        }
                    }
                }

                CustomList = list;
            }
        }

        /// <summary>
        /// Filters tip-change options by step mode. For RepeatDispense with multi-dispense
        /// "TipChange_BeforeAspirate" is hidden, without it "TipChange_AfterDispense" is hidden. If
        /// the Pipetting group is missing, everything is allowed.
        /// </summary>
        private bool CheckSpecialCases(Step step, string value)
        {
            switch (step.Type)
            {
                case StepTypes.RepeatDispense:
                    var partMethodParameters = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                    if (partMethodParameters != null)
                    {
                        // For example, DispenseType true makes this false, so
                        // TipChange_AfterDispense is rejected and TipChange_BeforeAspirate is
                        // kept. DispenseType false does the reverse.
                        var dispenseBeroreAspirate = !partMethodParameters.GetValue<bool>(StepAttributeValueTypes.DispenseType);
                        if (value == "TipChange_AfterDispense" && !dispenseBeroreAspirate)
                        {
                            return false;
                        }
                        if (value == "TipChange_BeforeAspirate" && dispenseBeroreAspirate)
                        {
                            return false;
                        }
                    }
                    return true;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Reverses the display mapping. A custom list with a Step defers to
        /// TipChangeAttributeHelper; otherwise the first attribute value whose localized text
        /// equals the input is returned. An unmatched input comes back unchanged.
        /// </summary>
        private string ConvertToAttributeValue(string value)
        {
            if (IsCustomList)
            {
                if (DataContext is Step step)
                {
                    return TipChangeAttributeHelper.ConvertToAttributeValue(value, step.Type, DropDownValueAttribute);
                }
            }

            return DropDownValueAttribute.Values.FirstOrDefault(v => v.GetLocalizedString() == value) ?? value;
        }

        private string ConvertToDisplayText(string value, string defaultValue = null)
        {
            if (value == null)
            {
                // A null value becomes the default or, if there is none, the key NULL, which is
                // then converted like any other value.
                value = defaultValue ?? "NULL";
            }

            if (IsCustomList)
            {
                if (DataContext is Step step)
                {
                    return TipChangeAttributeHelper.ConvertToDisplayText(value, step.Type, defaultValue);
                }
            }

            // Used for standard lists, and for custom lists when the DataContext is not a Step.
            return value.GetLocalizedString();
        }

        #endregion

        #region IExtendedLifecycle

        /// <summary>
        /// Lets a host run the load logic without a routed Loaded event. The handler ignores both
        /// arguments.
        /// </summary>
        void IExtendedLifecycle.Loaded() => StepValueTileControl_Loaded(null, null);
        void IExtendedLifecycle.Unloaded() { }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // All bindings are removed first, detaching the control from its sources. The null
            // StepValue then makes OnStepValueChanged return without touching the list.
            BindingOperations.ClearAllBindings(this);

            StepValue = null;
            DropDownValueAttribute = null;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the CLR setters only, not for changes that come in through bindings.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion
    }
}
