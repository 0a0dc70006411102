using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Interface;

namespace ASSIST_Plus.Views.MainContent
{
    /// <summary>
    /// Interaction logic for MethodsView.xaml: the steps of the configuration and the settings
    /// tabs of the selected step (DataContext: MethodsViewModel).
    /// </summary>
    public partial class MethodsView : UserControl
    {
        #region Fields

        /// <summary>
        /// The settings panel shown last; it is told when it is replaced.
        /// </summary>
        private IExtendedLifecycle _shownPanel;

        #endregion

        #region Constructor

        public MethodsView()
        {
            InitializeComponent();
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// The view is shown again (e.g. after the material view): the panel reads its step anew.
        /// </summary>
        private void MethodsView_Loaded(object sender, RoutedEventArgs e)
        {
            MethodsTabContentConverter.ReloadCurrentControl();
        }

        /// <summary>
        /// The panels are cached and only get a new DataContext, so a panel that is shown loads
        /// its values once its template is in place.
        /// </summary>
        private void TabContent_ContentChanged(object sender, RoutedEventArgs e)
        {
            _shownPanel?.Unloaded();
            _shownPanel = TabContent.Content as IExtendedLifecycle;

            IExtendedLifecycle panel = _shownPanel;
            if (panel != null)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (ReferenceEquals(panel, _shownPanel))
                    {
                        panel.Loaded();
                    }
                }), DispatcherPriority.Loaded);
            }
        }

        #endregion
    }
}
