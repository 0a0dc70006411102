/*
 * Edits one step attribute value set through StepValue. Attributes on the value's type decide the
 * handling: StepAttributeValueTypesAttribute gives the stored type (string, int or int?),
 * NumericValueAttribute gives the factor, decimals, unit and limits, and RangeValueAttribute gives
 * the limits; Faktor and Unit serve as the fallback. ShowValue fills the box, and StoreValue
 * parses it on focus loss or Enter and then calls ShowValue. The control follows StepValueChanged
 * so that changes made elsewhere are shown too.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Input of one numeric or text step value. A number is shown divided by the factor of its
    /// NumericValueAttribute (e.g. 0.01 mm as mm) and stored within the attribute's range.
    /// </summary>
    public partial class StepValueInputControl : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Dependency Properties

        /// <summary>
        /// The change callback moves the StepValueChanged subscription from the old value to the
        /// new one and redraws.
        /// </summary>
        public static readonly DependencyProperty StepValueProperty =
            DependencyProperty.Register(nameof(StepValue), typeof(StepAttributeValue), typeof(StepValueInputControl),
                new PropertyMetadata(null, OnStepValueChanged));

        /// <summary>
        /// Factor and unit for a value without NumericValueAttribute, e.g. 100 and "µl" for volumes.
        /// </summary>
        public static readonly DependencyProperty FaktorProperty =
            DependencyProperty.Register(nameof(Faktor), typeof(int), typeof(StepValueInputControl), new PropertyMetadata(1));

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(string), typeof(StepValueInputControl), new PropertyMetadata(string.Empty));

        #endregion

        #region Constructor

        public StepValueInputControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public StepAttributeValue StepValue
        {
            get => (StepAttributeValue)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public int Faktor
        {
            get => (int)GetValue(FaktorProperty);
            set => SetValue(FaktorProperty, value);
        }

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        private NumericValueAttribute NumericAttribute => StepValue?.Type.GetAttribute<NumericValueAttribute>();

        private RangeValueAttribute RangeAttribute => StepValue?.Type.GetAttribute<RangeValueAttribute>();

        /// <summary>
        /// Null when StepValue is null or its type lacks the attribute; ShowValue then empties the
        /// box and StoreValue stores nothing.
        /// </summary>
        private Type ValueType => StepValue?.Type.GetAttribute<StepAttributeValueTypesAttribute>()?.ValueType;

        #endregion

        #region Methods

        private static void OnStepValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueInputControl control)
            {
                // Unsubscribing means a replaced value no longer redraws this control.
                if (e.OldValue is StepAttributeValue oldValue)
                    oldValue.StepValueChanged -= control.StepValue_StepValueChanged;
                if (e.NewValue is StepAttributeValue newValue)
                    newValue.StepValueChanged += control.StepValue_StepValueChanged;
                control.ShowValue();
            }
        }

        private void StepValue_StepValueChanged(object sender, StepValueChangedEventArgs e)
        {
            ShowValue();
        }

        /// <summary>
        /// Shows header, unit and value of the step value; without one the input is empty.
        /// </summary>
        private void ShowValue()
        {
            HeaderText.Text = StepValue != null ? StepValue.Type.ToString().GetLocalizedString() : string.Empty;
            UnitText.Text = NumericAttribute?.Unit ?? Unit;
            // A WPF TextBox treats MaxLength 0 as no limit, so only values whose type has
            // TextValueAttribute are limited.
            ValueBox.MaxLength = StepValue?.Type.GetAttribute<TextValueAttribute>()?.MaxLength ?? 0;

            // The GetValue calls below dereference StepValue, and they are reached only when
            // ValueType is non-null, which requires StepValue.
            if (ValueType == typeof(string))
                ValueBox.Text = StepValue.GetValue<string>();
            else if (ValueType == typeof(int))
                ValueBox.Text = FormatNumber(StepValue.GetValue<int>());
            else if (ValueType == typeof(int?))
                ValueBox.Text = StepValue.GetValue<int?>() is int value ? FormatNumber(value) : string.Empty;
            else
                ValueBox.Text = string.Empty;
        }

        /// <summary>
        /// Example: a stored 250 with factor 100 and 1 decimal digit shows "2.5", or "2,5" under a
        /// comma culture. Without NumericValueAttribute the control's Faktor divides and no fixed
        /// digit count is used.
        /// </summary>
        private string FormatNumber(int value)
        {
            NumericValueAttribute numeric = NumericAttribute;
            return numeric != null
                ? (value / (double)numeric.Faktor).ToString("F" + numeric.DecimalDigits, CultureInfo.CurrentCulture)
                : (value / (double)Faktor).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Stores the entered text; a number outside the attribute's range is set to its nearest
        /// bound, an entry that is no number is discarded.
        /// </summary>
        private void StoreValue()
        {
            if (StepValue == null) return;

            if (ValueType == typeof(string))
            {
                StepValue.SetValue(ValueBox.Text);
            }
            else if (ValueType == typeof(int?) && string.IsNullOrWhiteSpace(ValueBox.Text))
            {
                // An empty box clears a nullable value; for a plain int the empty text fails to
                // parse, so the stored value is kept.
                StepValue.SetValue<int?>(null);
            }
            else if ((ValueType == typeof(int) || ValueType == typeof(int?)) &&
                     (double.TryParse(ValueBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) ||
                      double.TryParse(ValueBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
            {
                // The entry was accepted either in the current culture or, failing that, in the
                // invariant one.
                NumericValueAttribute numeric = NumericAttribute;
                RangeValueAttribute range = RangeAttribute;
                int value;
                // With NumericValueAttribute the limits apply to the shown number before scaling:
                // with limits 0 to 10 and factor 100, the entry 12.3 clips to 10 and stores 1000.
                // With only RangeValueAttribute the entry is rounded and then clipped, without
                // scaling. Otherwise it is scaled by Faktor and rounded, without limits.
                if (numeric != null)
                    value = (int)Math.Round(ExtendedMath.Clip(number, numeric.Minimum, numeric.Maximum) * numeric.Faktor);
                else if (range != null)
                    value = (int)ExtendedMath.Clip(Math.Round(number), range.MinValue, range.MaxValue);
                else
                    value = (int)Math.Round(number * Faktor);

                // The int? case uses the nullable overload so the value keeps its declared type.
                if (ValueType == typeof(int))
                    StepValue.SetValue(value);
                else
                    StepValue.SetValue<int?>(value);
            }

            // ShowValue runs in every case, so a rejected entry is replaced by the stored value
            // and an accepted one by its formatted, clipped form.
            ShowValue();
        }

        private void ValueBox_LostFocus(object sender, RoutedEventArgs e)
        {
            StoreValue();
        }

        private void ValueBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                StoreValue();
        }

        #endregion

        #region IExtendedLifecycle

        void IExtendedLifecycle.Loaded()
        {
            // Refreshing the StepValue binding from its source before ShowValue makes the text
            // follow the current source value.
            GetBindingExpression(StepValueProperty)?.UpdateTarget();
            ShowValue();
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Bindings are removed first so that setting null does not go through a binding; the
            // change callback then drops the subscription on the old value.
            BindingOperations.ClearAllBindings(this);
            StepValue = null;
        }

        #endregion
    }
}
