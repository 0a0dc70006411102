/*
 * Composite view that passes the extended load and unload lifecycle calls on to its two child
 * controls, TipTouchActive first and then TipTouchHeights, and hands both to DisposeIfNotNull when
 * it is disposed.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for TipTouchView.xaml
    /// </summary>
    public partial class TipTouchView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public TipTouchView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Explicit implementation, so callers must go through IExtendedLifecycle; each cast throws
        /// if a child does not implement that interface.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)TipTouchActive).Loaded();
            ((IExtendedLifecycle)TipTouchHeights).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)TipTouchActive).Unloaded();
            ((IExtendedLifecycle)TipTouchHeights).Unloaded();
        }

        public void Dispose()
        {
            TipTouchActive.DisposeIfNotNull();
            TipTouchHeights.DisposeIfNotNull();
        }

        #endregion
    }
}
