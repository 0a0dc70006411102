/*
 * Well selection view of a step that hands the host's Loaded and Unloaded calls to its single
 * SelectionControl and disposes that control together with the view.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for SourceTargetView.xaml: the wells of the step (DataContext) on the deck.
    /// </summary>
    public partial class SourceTargetView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public SourceTargetView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)SelectionControl).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)SelectionControl).Unloaded();
        }

        /// <summary>
        /// SelectionControl is the only thing released here, since the view declares no fields of
        /// its own.
        /// </summary>
        public void Dispose()
        {
            SelectionControl.DisposeIfNotNull();
        }

        #endregion
    }
}
