/*
 * Speeds view that forwards the host's lifecycle calls to its five inputs: AspirationSpeed,
 * DispenseSpeed, AspirationDelay, DispenseDelay and SlowLiquidExit. Dispose disposes all five
 * together with the view.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for PipettingSpeedsView.xaml: speeds and delays of the Pipetting group of the step (DataContext).
    /// </summary>
    public partial class PipettingSpeedsView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public PipettingSpeedsView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Loaded and Unloaded walk the five children in the same order, and each cast needs that
        /// child to implement IExtendedLifecycle.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)AspirationSpeed).Loaded();
            ((IExtendedLifecycle)DispenseSpeed).Loaded();
            ((IExtendedLifecycle)AspirationDelay).Loaded();
            ((IExtendedLifecycle)DispenseDelay).Loaded();
            ((IExtendedLifecycle)SlowLiquidExit).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)AspirationSpeed).Unloaded();
            ((IExtendedLifecycle)DispenseSpeed).Unloaded();
            ((IExtendedLifecycle)AspirationDelay).Unloaded();
            ((IExtendedLifecycle)DispenseDelay).Unloaded();
            ((IExtendedLifecycle)SlowLiquidExit).Unloaded();
        }

        /// <summary>
        /// Dispose only disposes the children and does not call Unloaded, so a host that needs that
        /// call makes it before disposing.
        /// </summary>
        public void Dispose()
        {
            AspirationSpeed.DisposeIfNotNull();
            DispenseSpeed.DisposeIfNotNull();
            AspirationDelay.DisposeIfNotNull();
            DispenseDelay.DisposeIfNotNull();
            SlowLiquidExit.DisposeIfNotNull();
        }

        #endregion
    }
}
