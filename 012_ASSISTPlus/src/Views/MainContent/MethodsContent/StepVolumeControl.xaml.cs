using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Volumes of the Pipetting group of the step (DataContext): one volume per well, or with a
    /// fixed volume configuration one volume for all wells; the first and last dispense volume and
    /// type and the dispense type of a repeat dispense; where the last aspiration of a dilution goes.
    /// </summary>
    public partial class StepVolumeControl : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Fields

        private StepAttributeGroup _pipetting;

        #endregion

        #region Constructor

        public StepVolumeControl()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => ShowVolumes();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the volumes of the current step and follows the changes of its Pipetting group.
        /// </summary>
        private void ShowVolumes()
        {
            var step = DataContext as Step;
            StepAttributeGroup pipetting = step?.GetValueGroup(StepAttributeGroupTypes.Pipetting);
            if (!ReferenceEquals(_pipetting, pipetting))
            {
                _pipetting?.Values.ToList().ForEach(v => v.StepValueChanged -= Pipetting_StepValueChanged);
                _pipetting = pipetting;
                _pipetting?.Values.ToList().ForEach(v => v.StepValueChanged += Pipetting_StepValueChanged);
            }

            bool repeatDispense = step?.Type == StepTypes.RepeatDispense;
            DispenseType.Visibility = repeatDispense || step?.Type == StepTypes.MultiAspirate ? Visibility.Visible : Visibility.Collapsed;
            FirstDispenseVolume.Visibility = repeatDispense ? Visibility.Visible : Visibility.Collapsed;
            LastDispenseVolume.Visibility = repeatDispense ? Visibility.Visible : Visibility.Collapsed;
            LastDispenseType.Visibility = repeatDispense ? Visibility.Visible : Visibility.Collapsed;
            LastAspirationBackTo.Visibility = step?.Type == StepTypes.Dilute ? Visibility.Visible : Visibility.Collapsed;

            List<VolumeElement> volumes = _pipetting?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();
            // A fixed volume is the same for every well, so only the first well is offered.
            VolumeList.ItemsSource = IsFixedVolume ? volumes.Take(1).ToList() : volumes;
        }

        private bool IsFixedVolume => _pipetting?.GetValue<bool>(StepAttributeValueTypes.VolumeConfigType) == true;

        private void Pipetting_StepValueChanged(object sender, StepValueChangedEventArgs e)
        {
            ShowVolumes();
        }

        /// <summary>
        /// Stores the entered volume (µl) as a new volume list: for the edited well, or with a
        /// fixed volume for every well. An entry that is no number shows the stored volume again.
        /// </summary>
        private void StoreVolume(TextBox textBox)
        {
            if (_pipetting == null || !(textBox.DataContext is VolumeElement edited)) return;

            string text = textBox.Text.Replace("µl", string.Empty).Trim();
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _) ||
                double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                int volume = (int)new DataValueToVolumeConverter().ConvertBack(text, typeof(int), null, CultureInfo.CurrentCulture);
                List<VolumeElement> volumes = _pipetting.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();
                _pipetting.SetValue(StepAttributeValueTypes.DispenseVolume,
                    volumes.Select(v => new VolumeElement(v.Well, IsFixedVolume || Equals(v.Well, edited.Well) ? volume : v.Volume)).ToList());
            }

            ShowVolumes();
        }

        private void Volume_LostFocus(object sender, RoutedEventArgs e)
        {
            StoreVolume((TextBox)sender);
        }

        private void Volume_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                StoreVolume((TextBox)sender);
        }

        #endregion

        #region IExtendedLifecycle

        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)DispenseType).Loaded();
            ((IExtendedLifecycle)VolumeConfigType).Loaded();
            ((IExtendedLifecycle)FirstDispenseVolume).Loaded();
            ((IExtendedLifecycle)LastDispenseVolume).Loaded();
            ((IExtendedLifecycle)LastDispenseType).Loaded();
            ((IExtendedLifecycle)LastAspirationBackTo).Loaded();
            ShowVolumes();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)DispenseType).Unloaded();
            ((IExtendedLifecycle)VolumeConfigType).Unloaded();
            ((IExtendedLifecycle)FirstDispenseVolume).Unloaded();
            ((IExtendedLifecycle)LastDispenseVolume).Unloaded();
            ((IExtendedLifecycle)LastDispenseType).Unloaded();
            ((IExtendedLifecycle)LastAspirationBackTo).Unloaded();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            _pipetting?.Values.ToList().ForEach(v => v.StepValueChanged -= Pipetting_StepValueChanged);
            _pipetting = null;
            DispenseType.DisposeIfNotNull();
            VolumeConfigType.DisposeIfNotNull();
            FirstDispenseVolume.DisposeIfNotNull();
            LastDispenseVolume.DisposeIfNotNull();
            LastDispenseType.DisposeIfNotNull();
            LastAspirationBackTo.DisposeIfNotNull();
            VolumeList.ItemsSource = null;
        }

        #endregion
    }
}
