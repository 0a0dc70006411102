/*
 * Delay-step view that forwards the host's Loaded and Unloaded calls to its two child inputs,
 * DelayTime and ContinueOnRun, and disposes both in Dispose.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for DelayView.xaml: the delay of a delay step (DataContext: its Delay group).
    /// </summary>
    public partial class DelayView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public DelayView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Each child is cast explicitly to IExtendedLifecycle, so both named children must
        /// implement it or the cast throws InvalidCastException.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)DelayTime).Loaded();
            ((IExtendedLifecycle)ContinueOnRun).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)DelayTime).Unloaded();
            ((IExtendedLifecycle)ContinueOnRun).Unloaded();
        }

        public void Dispose()
        {
            DelayTime.DisposeIfNotNull();
            ContinueOnRun.DisposeIfNotNull();
        }

        #endregion
    }
}
