using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Offsets X and Y of the wells of one selection group (DataContext: the Source or Target group).
    /// </summary>
    public partial class StepOffsetControl : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public StepOffsetControl()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)OffsetX).Loaded();
            ((IExtendedLifecycle)OffsetY).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)OffsetX).Unloaded();
            ((IExtendedLifecycle)OffsetY).Unloaded();
        }

        public void Dispose()
        {
            OffsetX.DisposeIfNotNull();
            OffsetY.DisposeIfNotNull();
        }

        #endregion
    }
}
