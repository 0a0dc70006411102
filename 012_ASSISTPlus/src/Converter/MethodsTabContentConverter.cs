/*
 * Supplies the editor view for a selected attribute-group tab of a method step, keeping one lazily
 * created view per tab kind in static fields so that every converter instance and every step reuse
 * the same controls. Convert takes the group type and the step, builds the matching view on first
 * use, points its DataContext at the step or at the step's group, and remembers it as the current
 * control. ReloadCurrentControl lets callers rerun the lifecycle hook of that remembered view.
 * ClearControlCache disposes all cached views so that the next Convert starts from fresh
 * instances.
 */
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Views.MainContent.MethodsContent;
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace ASSIST_Plus.Converter
{
    public class MethodsTabContentConverter : IMultiValueConverter
    {
        #region Fields

        /// <summary>
        /// Holds the view returned by the latest Convert call. It is null before the first call,
        /// after a call that matched no tab, and after ClearCurrentControl or ClearControlCache.
        /// </summary>
        private static UserControl _currentControl;
        private static DelayView _delayView;
        private static ManualVolumeView _manualVolumeControl;
        private static MessageView _messageView;
        private static PipettingSpeedsView _pipettingSpeedsControl;
        private static SourceTargetView _sourceControl;
        private static PipettingHeightsView _sourceHeightsControl;
        /// <summary>
        /// Source and target mixing use two separate MixView instances, so each keeps its own Step
        /// and MixHeights.CurrentStep settings.
        /// </summary>
        private static MixView _sourceMixControl;
        private static TargetPipettingHeightsView _targetHeightsControl;
        private static MixView _targetMixControl;
        private static TipView _tipControl;
        private static TipTouchView _tipTouchControl;
        private static VariousView _variousControl;
        private static VolumeView _volumeControl;
        #endregion

        #region Methodes

        /// <summary>
        /// Each cached field is passed to DisposeIfNotNull and then nulled, so later Convert calls
        /// build new controls instead of returning disposed ones. The current-control reference is
        /// cleared last, leaving ReloadCurrentControl nothing to act on until Convert runs again.
        /// </summary>
        public static void ClearControlCache()
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ClearControlCache_Start);
            _sourceControl.DisposeIfNotNull();
            _sourceControl = null;
            _volumeControl.DisposeIfNotNull();
            _volumeControl = null;
            _sourceHeightsControl.DisposeIfNotNull();
            _sourceHeightsControl = null;
            _targetHeightsControl.DisposeIfNotNull();
            _targetHeightsControl = null;
            _pipettingSpeedsControl.DisposeIfNotNull();
            _pipettingSpeedsControl = null;
            _tipControl.DisposeIfNotNull();
            _tipControl = null;
            _sourceMixControl.DisposeIfNotNull();
            _sourceMixControl = null;
            _targetMixControl.DisposeIfNotNull();
            _targetMixControl = null;
            _tipTouchControl.DisposeIfNotNull();
            _tipTouchControl = null;
            _variousControl.DisposeIfNotNull();
            _variousControl = null;
            _messageView.DisposeIfNotNull();
            _messageView = null;
            _delayView.DisposeIfNotNull();
            _delayView = null;
            _manualVolumeControl.DisposeIfNotNull();
            _manualVolumeControl = null;
            ClearCurrentControl();
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ClearControlCache_End);
        }

        /// <summary>
        /// Forgets only the remembered view and does not dispose it. The cached instance stays in
        /// its field and is returned again by the next matching Convert.
        /// </summary>
        public static void ClearCurrentControl()
        {
            _currentControl = null;
        }

        /// <summary>
        /// Reruns the Loaded hook of the view last returned by Convert, but only when that view
        /// implements IExtendedLifecycle. Other views and a null current control are left
        /// untouched.
        /// </summary>
        public static void ReloadCurrentControl()
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ReloadCurrentControl_Start, formatParameter: _currentControl?.Name);
            // The start log already tolerates null through the null-conditional name lookup. This
            // return skips the hook and the end log when no view is current.
            if (_currentControl is null) return;

            if (_currentControl is IExtendedLifecycle control)
                control.Loaded();
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ReloadCurrentControl_End, formatParameter: _currentControl?.Name);
        }

        /// <summary>
        /// Expects the StepAttributeGroupTypes value first and the Step second. With fewer than two
        /// values, a first value of another type, or a group type without a case below, the result
        /// is null and the current control is reset to null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ConvertMethodTabs_Start);
            UserControl userControl = null;
            if (values.Length >= 2)
            {
                if (values[0] is StepAttributeGroupTypes type)
                {
                    // A missing or non-Step second value leaves step null. In that case no group
                    // is looked up and the views are bound to null.
                    var step = values[1] as Step;
                    StepAttributeGroup stepAttributeGroup = null;
                    if (step != null)
                        stepAttributeGroup = step.GetValueGroup(type);

                    switch (type)
                    {
                        // Source, target and waste groups share a single SourceTargetView. Only
                        // the step in its DataContext changes.
                        case StepAttributeGroupTypes.Source:
                        case StepAttributeGroupTypes.Target:
                        case StepAttributeGroupTypes.Waste:
                            if (_sourceControl is null)
                                _sourceControl = new SourceTargetView();
                            _sourceControl.DataContext = step;
                            userControl = _sourceControl;
                            break;
                        case StepAttributeGroupTypes.ManualVolume:
                            if (_manualVolumeControl is null)
                                _manualVolumeControl = new ManualVolumeView();
                            _manualVolumeControl.DataContext = step;
                            userControl = _manualVolumeControl;
                            break;
                        case StepAttributeGroupTypes.Volume:
                            if (_volumeControl is null)
                                _volumeControl = new VolumeView();
                            _volumeControl.DataContext = step;
                            userControl = _volumeControl;
                            break;
                        case StepAttributeGroupTypes.PipettingSpeeds:
                            if (_pipettingSpeedsControl is null)
                                _pipettingSpeedsControl = new PipettingSpeedsView();
                            _pipettingSpeedsControl.DataContext = step;
                            userControl = _pipettingSpeedsControl;
                            break;

                        case StepAttributeGroupTypes.Aspiration:
                            if (_sourceHeightsControl is null)
                                _sourceHeightsControl = new PipettingHeightsView();
                            _sourceHeightsControl.DataContext = step;
                            userControl = _sourceHeightsControl;
                            break;
                        case StepAttributeGroupTypes.Dispense:
                            if (_targetHeightsControl is null)
                                _targetHeightsControl = new TargetPipettingHeightsView();
                            _targetHeightsControl.DataContext = step;
                            userControl = _targetHeightsControl;
                            break;
                        case StepAttributeGroupTypes.Tips:
                            if (_tipControl is null)
                                _tipControl = new TipView();
                            _tipControl.DataContext = step;
                            userControl = _tipControl;
                            break;
                        // The mix view needs the step in two properties, Step and
                        // MixHeights.CurrentStep, while its DataContext gets the SourceMix group,
                        // so bindings inside the view resolve against that group.
                        case StepAttributeGroupTypes.SourceMix:
                            if (_sourceMixControl is null)
                                _sourceMixControl = new MixView();
                            _sourceMixControl.Step = step;
                            _sourceMixControl.DataContext = stepAttributeGroup;
                            _sourceMixControl.MixHeights.CurrentStep = step;
                            userControl = _sourceMixControl;
                            break;
                        // Uses the same wiring as SourceMix, but with the TargetMix group and the
                        // separate target MixView.
                        case StepAttributeGroupTypes.TargetMix:
                            if (_targetMixControl is null)
                                _targetMixControl = new MixView();
                            _targetMixControl.Step = step;
                            _targetMixControl.DataContext = stepAttributeGroup;
                            _targetMixControl.MixHeights.CurrentStep = step;
                            userControl = _targetMixControl;
                            break;
                        case StepAttributeGroupTypes.TipTouchTarget:
                            if (_tipTouchControl is null)
                                _tipTouchControl = new TipTouchView();
                            _tipTouchControl.DataContext = step;
                            userControl = _tipTouchControl;
                            break;
                        case StepAttributeGroupTypes.Various:
                            if (_variousControl is null)
                                _variousControl = new VariousView();
                            _variousControl.DataContext = step;
                            userControl = _variousControl;
                            break;
                        // The delay view binds to the Delay group rather than the step, so with a
                        // null step its DataContext is null.
                        case StepAttributeGroupTypes.Delay:
                            if (_delayView is null)
                                _delayView = new DelayView();
                            _delayView.DataContext = stepAttributeGroup;
                            userControl = _delayView;
                            break;
                        case StepAttributeGroupTypes.Message:
                            if (_messageView is null)
                                _messageView = new MessageView();
                            _messageView.DataContext = step;
                            userControl = _messageView;
                            break;
                    }
                }
            }
            // Assigned even when no case matched, so a null result also clears the view that
            // ReloadCurrentControl would act on.
            _currentControl = userControl;
            Logger.Write(LogLevel.Debug, LogMessage.CONVERTER_ConvertMethodTabs_End);
            return userControl;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
