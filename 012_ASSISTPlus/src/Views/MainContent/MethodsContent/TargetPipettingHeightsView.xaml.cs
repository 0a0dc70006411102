/*
 * Forwards the Loaded and Unloaded lifecycle calls and the disposal that this view receives to its
 * inner HeightsControl, so that the child loads, unloads and is released together with the view.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for TargetPipettingHeightsView.xaml: the dispense heights of the step (DataContext).
    /// </summary>
    public partial class TargetPipettingHeightsView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public TargetPipettingHeightsView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Both lifecycle methods are implemented explicitly, so callers reach them only through an
        /// IExtendedLifecycle reference, as is done here for HeightsControl.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)HeightsControl).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)HeightsControl).Unloaded();
        }

        public void Dispose()
        {
            HeightsControl.DisposeIfNotNull();
        }

        #endregion
    }
}
