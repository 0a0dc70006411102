/*
 * Heights view that wraps a single HeightsControl: it passes the host's Loaded and Unloaded calls
 * to it and disposes it together with the view.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for PipettingHeightsView.xaml: the aspiration heights of the step (DataContext).
    /// </summary>
    public partial class PipettingHeightsView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public PipettingHeightsView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// The explicit cast requires HeightsControl to implement IExtendedLifecycle; otherwise it
        /// throws InvalidCastException.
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
