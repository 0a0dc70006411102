/*
 * View that forwards the extended load and unload calls, and disposal, to its one child control,
 * StepVolumeControl.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for VolumeView.xaml
    /// </summary>
    public partial class VolumeView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public VolumeView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Explicitly implemented, so it runs only when called through IExtendedLifecycle; the cast
        /// throws if the child does not implement that interface.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)StepVolumeControl).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)StepVolumeControl).Unloaded();
        }

        public void Dispose()
        {
            StepVolumeControl.DisposeIfNotNull();
        }
        #endregion
    }
}
