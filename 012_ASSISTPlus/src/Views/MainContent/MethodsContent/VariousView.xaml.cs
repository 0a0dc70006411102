/*
 * View for miscellaneous step settings that forwards the extended lifecycle calls and disposal to
 * three child controls: OffsetSource, OffsetTarget and WasteHeight. After the children load, it
 * checks whether the bound step has wells selected on its source or target side, then shows either
 * the content grid or the invalid-selection grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for VariousView.xaml
    /// </summary>
    public partial class VariousView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public VariousView()
        {
            InitializeComponent();
            Loaded += VariousView_Loaded;
        }

        private void VariousView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region Methods

        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)OffsetSource).Loaded();
            ((IExtendedLifecycle)OffsetTarget).Loaded();
            ((IExtendedLifecycle)WasteHeight).Loaded();

            // Runs after the children load, so visibility follows whatever DataContext is current
            // at that moment; unloading does not recheck it.
            CheckForValidSelection();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)OffsetSource).Unloaded();
            ((IExtendedLifecycle)OffsetTarget).Unloaded();
            ((IExtendedLifecycle)WasteHeight).Unloaded();
        }

        public void Dispose()
        {
            OffsetSource.DisposeIfNotNull();
            OffsetTarget.DisposeIfNotNull();
            WasteHeight.DisposeIfNotNull();
        }

        private void CheckForValidSelection()
        {
            // Falls back to an empty SelectionElement when the DataContext is not a Step, or when
            // the step has no source group or no selection value.
            var sourceWells = (this.DataContext as Library.Steps.Step)?.GetValueGroup(StepAttributeGroupTypes.Source)?.
                                                                        GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Utility.BuisnessObjects.Complex.SelectionElement();

            var targetWells = (this.DataContext as Library.Steps.Step)?.GetValueGroup(StepAttributeGroupTypes.Target)?.
                                                                        GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Utility.BuisnessObjects.Complex.SelectionElement();

            // Valid when either side has wells: for example, three source wells and no target
            // wells give true, while both sides empty give false.
            var validSelection = (sourceWells.Wells.IsNullOrEmpty() == false) | (targetWells.Wells.IsNullOrEmpty() == false);

            // Hidden, rather than Collapsed, keeps each grid's layout space while it is invisible.
            ContentGrid.Visibility = (validSelection) ? Visibility.Visible : Visibility.Hidden;
            InvalidSelectionGrid.Visibility = (validSelection) ? Visibility.Hidden : Visibility.Visible;
        }
        #endregion
    }
}
