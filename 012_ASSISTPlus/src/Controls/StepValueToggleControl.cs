/*
 * Presents one boolean step attribute as a two-state toggle and keeps it in step with the
 * underlying StepAttributeValue. The StepAttributeGroup and StepAttributeValue keys, together with
 * a Step in the DataContext, pick which StepValue to show. When StepValue changes, the
 * CheckBoxValueAttribute on its enum type supplies fallback true/false captions, and the stored
 * bool is copied into Value. Changes to Value flow the other way: they are written back into
 * StepValue and announced through ToggleChangedEvent and PropertyChanged. The *_Internal
 * properties give the template the explicit texts when these are set, and attribute- or
 * description-based texts otherwise.
 */
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logging;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Implements INotifyPropertyChanged because the *_Internal and CheckBoxValueAttribute
    /// properties are plain CLR properties and cannot notify the template through the dependency
    /// property system.
    /// </summary>
    public class StepValueToggleControl : UserControl, IDisposable, IExtendedLifecycle, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Provide custom implementation of PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the new bool each time the Value dependency property changes, whether the
        /// change comes from the user, from code or from loading StepValue; Dispose clears all
        /// subscribers.
        /// </summary>
        public event EventHandler<bool> ToggleChangedEvent;

        #endregion

        #region Dependency properties Changed event

        #region StepValue

        /// <summary>
        /// Holds the resolved attribute value; it can be bound directly or filled in from the
        /// group/value keys below.
        /// </summary>
        public static readonly DependencyProperty StepValueProperty =
            DependencyProperty.Register("StepValue", typeof(StepAttributeValue), typeof(StepValueToggleControl),
                new PropertyMetadata(OnStepValueChanged));

        /// <summary>
        /// Runs after StepValue changes. Only an attribute value whose enum Type carries
        /// CheckBoxValueAttribute is treated as boolean; for any other type, or for null,
        /// CheckBoxValueAttribute and Value keep whatever they held before.
        /// </summary>
        private static void OnStepValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_StepValueChanged_Start, "OnStepValueChanged");

            var control = d as StepValueToggleControl;
            if (control != null && control.StepValue != null)
            {
                var attribute = control.StepValue.Type.GetAttribute<CheckBoxValueAttribute>();
                if (attribute != null)
                {
                    control.CheckBoxValueAttribute = attribute;
                    // Setting Value fires OnValueChanged, which compares against StepValue and so
                    // does not write this same bool back, though it still raises
                    // ToggleChangedEvent.
                    control.Value = control.StepValue.GetValue<bool>();
                }
            }
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_StepValueChanged_End, "OnStepValueChanged");
        }

        #endregion
       
        #region StepAttributeGroup

        public static readonly DependencyProperty StepAttributeGroupProperty =
            DependencyProperty.Register("StepAttributeGroup", typeof(StepAttributeGroupTypes?), typeof(StepValueToggleControl),
                new PropertyMetadata(null, OnStepAttributeGroupChanged));

        public StepValueToggleControl()
        {
            // Makes WPF look up the default style keyed by this type; the toggle button parts that
            // Toggle looks up come from that style's template.
            DefaultStyleKey = typeof(StepValueToggleControl);
        }

        public StepAttributeValue StepValue
        {
            get
            {
                return GetValue(StepValueProperty) as StepAttributeValue;
            }
            set
            {
                // Returning early on an equal value keeps the notifications below from firing when
                // nothing changed. Bindings and styles write StepValueProperty directly and skip
                // this setter, so in that case the text properties are refreshed only through the
                // CheckBoxValueAttribute setter reached from OnStepValueChanged.
                if (Equals(StepValue, value))
                {
                    return;
                }

                SetValue(StepValueProperty, value);
                OnPropertyChanged("TrueText");
                OnPropertyChanged("TrueText_Internal");
                OnPropertyChanged("FalseText");
                OnPropertyChanged("FalseText_Internal");
                OnPropertyChanged("HeaderText_Internal");
                OnPropertyChanged("StepValue");
            }
        }

        public StepAttributeGroupTypes? StepAttributeGroup
        {
            get
            {
                return (StepAttributeGroupTypes?)GetValue(StepAttributeGroupProperty);
            }
            set
            {
                if (Nullable.Equals(StepAttributeGroup, value))
                {
                    return;
                }

                SetValue(StepAttributeGroupProperty, value);
                OnPropertyChanged("StepAttributeGroup");
            }
        }

        /// <summary>
        /// Resolves StepValue again when the group key changes. The DataContext must already be a
        /// Step and both keys must be set, so whichever key arrives last triggers the lookup; a
        /// Step assigned later is handled by the Loaded handler added in OnApplyTemplate.
        /// </summary>
        private static void OnStepAttributeGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueToggleControl control
                && control.DataContext is Step step
                && control.StepAttributeGroup.HasValue
                && control.StepAttributeValue.HasValue
            )
            {
                // Assigns through the CLR setter rather than SetValue, so that the text
                // notifications in that setter are raised as well.
                control.StepValue = step.GetValueGroup(control.StepAttributeGroup.Value).GetValueItem(control.StepAttributeValue.Value);
            }
        }

        #endregion

        #region StepAttributeValue

        public static readonly DependencyProperty StepAttributeValueProperty =
            DependencyProperty.Register("StepAttributeValue", typeof(StepAttributeValueTypes?), typeof(StepValueToggleControl),
                new PropertyMetadata(null, OnStepAttributeValueChanged));

        public StepAttributeValueTypes? StepAttributeValue
        {
            get
            {
                return (StepAttributeValueTypes?)GetValue(StepAttributeValueProperty);
            }
            set
            {
                if (Nullable.Equals(StepAttributeValue, value))
                {
                    return;
                }

                SetValue(StepAttributeValueProperty, value);
                OnPropertyChanged("StepAttributeValue");
            }
        }

        /// <summary>
        /// Same lookup as OnStepAttributeGroupChanged, so the two keys can be set in either order.
        /// </summary>
        private static void OnStepAttributeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueToggleControl control 
                && control.DataContext is Step step 
                && control.StepAttributeGroup.HasValue 
                && control.StepAttributeValue.HasValue
            )
            {
                control.StepValue = step.GetValueGroup(control.StepAttributeGroup.Value).GetValueItem(control.StepAttributeValue.Value);
            }
        }
        #endregion        

        #region CheckBoxValueAttribute

        private CheckBoxValueAttribute checkBoxValueAttribute;

        /// <summary>
        /// Field-backed property that is set only when StepValue's type carries the attribute; its
        /// setter notifies the true/false text properties because their fallbacks read from it.
        /// </summary>
        public CheckBoxValueAttribute CheckBoxValueAttribute
        {
            get
            {
                return checkBoxValueAttribute;
            }
            set
            {
                if (Equals(checkBoxValueAttribute, value))
                {
                    return;
                }

                checkBoxValueAttribute = value;
                OnPropertyChanged("TrueText");
                OnPropertyChanged("TrueText_Internal");
                OnPropertyChanged("FalseText");
                OnPropertyChanged("FalseText_Internal");
                OnPropertyChanged("CheckBoxValueAttribute");
            }
        }
        #endregion

        #region Value

        /// <summary>
        /// No default is given, so the value starts as false; WPF calls the change callback only
        /// when the stored bool actually changes.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(StepValueToggleControl), new PropertyMetadata(OnValueChanged));

        public bool Value
        {
            get
            {
                return (bool)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Pushes a changed Value into StepValue and notifies listeners. Example: StepValue stores
        /// false and the user checks the toggle, so newValue is true. GetValue&lt;bool&gt;()
        /// returns false, the two differ, StepValue.SetValue(true) runs, and ToggleChangedEvent is
        /// then raised with true. With no StepValue the bool is still announced but is not stored
        /// anywhere.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_ValueChanged_Start, "OnValueChanged");

            if (d is StepValueToggleControl control && e.NewValue != null)
            {
                if (e.NewValue is bool newValue)
                {
                    if (control.StepValue != null && control.StepValue.GetValue<bool>() != newValue)
                    {
                        control.StepValue.SetValue(newValue);
                    }

                    control.ToggleChangedEvent?.Invoke(control, newValue);
                    control.PropertyChanged?.Invoke(control, new PropertyChangedEventArgs("Value"));
                }
            }

            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_ValueChanged_End, "OnValueChanged");
        }
        #endregion        

        #region Orientation

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StepValueToggleControl));

        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                if (Orientation != value)
                {
                    SetValue(OrientationProperty, value);
                }
                // Raises PropertyChanged even when the orientation is unchanged; only the SetValue
                // call is skipped.
                OnPropertyChanged("Orientation");
            }
        }
        #endregion

        #region HeaderText

        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(StepValueToggleControl), new PropertyMetadata(OnHeaderTextChanged));

        public string HeaderText
        {
            get
            {
                return (string)GetValue(HeaderTextProperty);
            }
            set
            {
                if (string.Equals(HeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(HeaderTextProperty, value);
                OnPropertyChanged("HeaderText_Internal");
                OnPropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// Header shown by the template. An explicit HeaderText wins; otherwise the localized
        /// description of StepValue's enum Type is used, and if neither is available the result is
        /// null.
        /// </summary>
        public string HeaderText_Internal
        {
            get
            {
                return HeaderText ?? StepValue?.Type.GetDescription()
                                    .GetLocalizedString();
            }
        }

        /// <summary>
        /// A HeaderText set by a binding or style bypasses the CLR setter, so in that case this
        /// callback is what refreshes HeaderText_Internal.
        /// </summary>
        private static void OnHeaderTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueToggleControl control)
            {
                control.PropertyChanged?.Invoke(
                    control,
                    new PropertyChangedEventArgs("HeaderText_Internal"));
            }
        }
        #endregion

        #region FalseText

        public static readonly DependencyProperty FalseTextProperty =
                    DependencyProperty.Register("FalseText", typeof(string), typeof(StepValueToggleControl), new PropertyMetadata());

        public string FalseText
        {
            get
            {
                return (string)GetValue(FalseTextProperty);
            }
            set
            {
                if (string.Equals(FalseText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(FalseTextProperty, value);
                OnPropertyChanged("FalseText_Internal");
                OnPropertyChanged("FalseText");
            }
        }

        /// <summary>
        /// Caption for the false state. Example: with FalseText unset and the attribute's FalseText
        /// equal to "Off", this returns "Off"; setting FalseText to "No" returns "No" whatever the
        /// attribute says.
        /// </summary>
        public string FalseText_Internal
        {
            get { return FalseText ?? CheckBoxValueAttribute?.FalseText; }
        }
        #endregion        

        #region TrueText

        public static readonly DependencyProperty TrueTextProperty =
                    DependencyProperty.Register("TrueText", typeof(string), typeof(StepValueToggleControl), new PropertyMetadata());

        public string TrueText
        {
            get
            {
                return (string)GetValue(TrueTextProperty);
            }
            set
            {
                if (string.Equals(TrueText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TrueTextProperty, value);
                OnPropertyChanged("TrueText_Internal");
                OnPropertyChanged("TrueText");
            }
        }

        /// <summary>
        /// Caption for the true state, resolved the same way as FalseText_Internal: the TrueText
        /// property first, then the attribute's TrueText, otherwise null.
        /// </summary>
        public string TrueText_Internal
        {
            get { return TrueText ?? CheckBoxValueAttribute?.TrueText; }
        }

        #endregion eof Properties

        #region TextFloatLeft

        /// <summary>
        /// Nullable, so null, the default, can stand for no choice; this class's code only stores
        /// and notifies it.
        /// </summary>
        public static readonly DependencyProperty TextFloatLeftProperty = DependencyProperty.Register("TextFloatLeft", typeof(bool?), typeof(StepValueToggleControl), new PropertyMetadata(null));

        public bool? TextFloatLeft
        {
            get
            {
                return GetValue(TextFloatLeftProperty) as bool?;
            }
            set
            {
                if (Nullable.Equals(TextFloatLeft, value))
                {
                    return;
                }

                SetValue(TextFloatLeftProperty, value);
                OnPropertyChanged("TextFloatLeft");
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Raises PropertyChanged for the given name. The handler is copied to a local first, so a
        /// subscriber removed between the check and the call does not lead to a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region Overrides

        /// <summary>
        /// Each template application adds one more Loaded handler. Each handler resolves StepValue
        /// again from the DataContext, which covers a Step assigned after the key properties were
        /// set.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Loaded += (o, e) =>
            {
                if (this.DataContext is Step step && StepAttributeGroup.HasValue && StepAttributeValue.HasValue)
                {
                    StepValue = step.GetValueGroup(StepAttributeGroup.Value).GetValueItem(StepAttributeValue.Value);
                }
            };
        }
        #endregion

        #region  IExtendedLifecycle

        /// <summary>
        /// Called by the lifecycle owner after loading. It first pulls the current source value
        /// into StepValue's binding; then, if Value disagrees with the stored bool, it reruns
        /// OnStepValueChanged to copy that bool over. That callback does not read the event args
        /// passed in.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            GetBindingExpression(StepValueProperty)?.UpdateTarget();

            if (StepValue != null && Value != StepValue.GetValue<bool>())
            {
                OnStepValueChanged(this, new DependencyPropertyChangedEventArgs(StepAttributeValueProperty, StepValue, StepValue));
            }
        }

        void IExtendedLifecycle.Unloaded()
        {
        }
        #endregion

        /// <summary>
        /// Drops all ToggleChangedEvent subscribers and releases the step data. Setting StepValue
        /// to null raises its notifications, and OnStepValueChanged does nothing for null, so Value
        /// keeps its last state.
        /// </summary>
        public void Dispose()
        {
            ToggleChangedEvent = null;
            StepValue = null;
            CheckBoxValueAttribute = null;
        }

        /// <summary>
        /// Flips between the template toggle buttons toggleButtonLeft and toggleButtonRight: if the
        /// left one is checked, the right one becomes checked; otherwise the left one does. Nothing
        /// happens unless both parts exist as RadToggleButton.
        /// </summary>
        private void Toggle()
        {
            if (GetTemplateChild("toggleButtonLeft") is RadToggleButton leftControl)
            {
                if (GetTemplateChild("toggleButtonRight") is RadToggleButton rightControl)
                {
                    if (leftControl.IsChecked == true)
                    {
                        rightControl.IsChecked = true;
                        return;
                    }

                    leftControl.IsChecked = true;
                }
            }
        }

    }
}
