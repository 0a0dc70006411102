using ASSIST_Plus.Interface;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Shows one numeric step value (in the stored units, e.g. 0.01 mm) next to a drag line of a
    /// heights or tip-touch drawing. Dragging the control works like dragging the line: the
    /// owner receives SliderStartMove, SliderMoved and SliderEndMove and sets CurrentValue from
    /// the pointer position.
    /// </summary>
    public class StepValueNumericControl : UserControl, IDisposable, IExtendedLifecycle, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a mouse or stylus press on the control starts a drag.
        /// </summary>
        public event EventHandler<SliderMovementEventArgs> SliderStartMove;

        /// <summary>
        /// Raised for every pointer move while a drag is in progress.
        /// </summary>
        public event EventHandler<SliderMovementEventArgs> SliderMoved;

        /// <summary>
        /// Raised when the pointer is released and the drag ends.
        /// </summary>
        public event EventHandler<SliderMovementEventArgs> SliderEndMove;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(nameof(CurrentValue), typeof(int), typeof(StepValueNumericControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));

        public int CurrentValue
        {
            get => (int)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueNumericControl control)
            {
                control.OnPropertyChanged(nameof(CurrentValue));
            }
        }

        #endregion

        #region Members

        private SliderMovementState _movementState = SliderMovementState.None;

        #endregion

        public StepValueNumericControl()
        {
            DefaultStyleKey = typeof(StepValueNumericControl);
        }

        #region Slider movement

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Presses promoted from a stylus are served by OnStylusDown.
            if (e.StylusDevice == null)
            {
                CaptureMouse();
                StartMove(e);
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.StylusDevice == null)
            {
                Move(e);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.StylusDevice == null)
            {
                ReleaseMouseCapture();
                EndMove(e);
            }
        }

        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            base.OnStylusDown(e);
            CaptureStylus();
            StartMove(e);
            e.Handled = true;
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            base.OnStylusMove(e);
            Move(e);
        }

        protected override void OnStylusUp(StylusEventArgs e)
        {
            base.OnStylusUp(e);
            ReleaseStylusCapture();
            EndMove(e);
        }

        private void StartMove(InputEventArgs e)
        {
            _movementState = SliderMovementState.Moving;
            SliderStartMove?.Invoke(this, new SliderMovementEventArgs(SliderMovementEventType.Start, e));
        }

        private void Move(InputEventArgs e)
        {
            if (_movementState == SliderMovementState.Moving)
            {
                SliderMoved?.Invoke(this, new SliderMovementEventArgs(SliderMovementEventType.Moved, e));
            }
        }

        private void EndMove(InputEventArgs e)
        {
            // An up without a preceding press on this control ends nothing.
            if (_movementState == SliderMovementState.Moving)
            {
                _movementState = SliderMovementState.None;
                SliderEndMove?.Invoke(this, new SliderMovementEventArgs(SliderMovementEventType.End, e));
            }
        }

        #endregion

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IExtendedLifecycle

        void IExtendedLifecycle.Loaded()
        {
            // Re-reads the bound value, which may have changed while the view was hidden.
            GetBindingExpression(CurrentValueProperty)?.UpdateTarget();
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);

            SliderStartMove = null;
            SliderMoved = null;
            SliderEndMove = null;
        }

        #endregion
    }
}
