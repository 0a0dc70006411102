using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Draws one well of a top view. The template draws the well's geometry (DataContext is the
    /// well) filled with Background, which follows the well's state: selected wells show their
    /// fill brush or the colour of their selection, highlighted wells the selection colour at half
    /// opacity, wells of the previous step the Prev colour, all others stay empty.
    /// </summary>
    public class WellControl : Control, IDisposable
    {
        private Well _well;

        public WellControl(Well well, DeckControlType deckControlType, SelectionMode selectionMode)
        {
            DefaultStyleKey = typeof(WellControl);
            DeckControlType = deckControlType;
            SelectionMode = selectionMode;

            _well = well;
            DataContext = well;
            if (_well != null)
            {
                _well.PropertyChanged += Well_PropertyChanged;
            }
            UpdateFill();
        }

        /// <summary>
        /// The kind of deck the well is shown in.
        /// </summary>
        public DeckControlType DeckControlType { get; }

        /// <summary>
        /// The selection mode of the top view that created the well.
        /// </summary>
        public SelectionMode SelectionMode { get; }

        private void Well_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Well.IsSelected):
                case nameof(Well.IsHighlighted):
                case nameof(Well.IsPrevious):
                case nameof(Well.Selection):
                case nameof(Well.FillBrush):
                    UpdateFill();
                    break;
            }
        }

        private void UpdateFill()
        {
            if (_well == null)
            {
                Background = Brushes.Transparent;
            }
            else if (_well.IsSelected)
            {
                Background = _well.FillBrush ?? WellColorConverter.GetSelectionColor(_well.Selection);
            }
            else if (_well.IsHighlighted)
            {
                Background = WellColorConverter.CreateColorBrush(_well.Selection, -50);
            }
            else if (_well.IsPrevious)
            {
                Background = WellColorConverter.GetSelectionColor(WellSelection.Prev);
            }
            else
            {
                Background = Brushes.Transparent;
            }
        }

        public void Dispose()
        {
            if (_well != null)
            {
                _well.PropertyChanged -= Well_PropertyChanged;
                _well = null;
            }

            BindingOperations.ClearAllBindings(this);
            DataContext = null;
        }
    }
}
