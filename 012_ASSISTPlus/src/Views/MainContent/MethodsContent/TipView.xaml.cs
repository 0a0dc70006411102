/*
 * View that forwards the extended lifecycle calls and disposal to its single child control,
 * TipChangeTile.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for TipView.xaml
    /// </summary>
    public partial class TipView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public TipView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Reachable only through an IExtendedLifecycle reference, because the implementation is
        /// explicit; the child is cast to the same interface.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)TipChangeTile).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)TipChangeTile).Unloaded();
        }

        public void Dispose()
        {
            TipChangeTile.DisposeIfNotNull();
        }

        #endregion
    }
}
