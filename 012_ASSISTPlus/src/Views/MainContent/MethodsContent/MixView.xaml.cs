/*
 * Mix settings view. It forwards the host's Loaded and Unloaded calls to its seven mix input
 * controls and holds a reference to the step the shown mix group belongs to. Dispose disposes
 * every input and drops that step reference.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for MixView.xaml: the mixing in the source or target wells
    /// (DataContext: the SourceMix or TargetMix group of <see cref="Step"/>).
    /// </summary>
    public partial class MixView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public MixView()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties

        /// <summary>
        /// The step the shown mix group belongs to.
        /// </summary>
        public Step Step { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Loaded and Unloaded visit the children in the same order, MixActive first and MixHeights
        /// last; the Step property plays no part in either call.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)MixActive).Loaded();
            ((IExtendedLifecycle)MixVolume).Loaded();
            ((IExtendedLifecycle)MixCycles).Loaded();
            ((IExtendedLifecycle)MixSpeed).Loaded();
            ((IExtendedLifecycle)MixPause).Loaded();
            ((IExtendedLifecycle)BlowOut).Loaded();
            ((IExtendedLifecycle)MixHeights).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)MixActive).Unloaded();
            ((IExtendedLifecycle)MixVolume).Unloaded();
            ((IExtendedLifecycle)MixCycles).Unloaded();
            ((IExtendedLifecycle)MixSpeed).Unloaded();
            ((IExtendedLifecycle)MixPause).Unloaded();
            ((IExtendedLifecycle)BlowOut).Unloaded();
            ((IExtendedLifecycle)MixHeights).Unloaded();
        }

        public void Dispose()
        {
            MixActive.DisposeIfNotNull();
            MixVolume.DisposeIfNotNull();
            MixCycles.DisposeIfNotNull();
            MixSpeed.DisposeIfNotNull();
            MixPause.DisposeIfNotNull();
            BlowOut.DisposeIfNotNull();
            MixHeights.DisposeIfNotNull();
            // Clearing Step stops the disposed view from holding the step. Step is never set in
            // this class, so a caller that reuses the view must set it again.
            Step = null;
        }

        #endregion
    }
}
