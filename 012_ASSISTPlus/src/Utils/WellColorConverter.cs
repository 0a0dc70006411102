/*
 * Picks the brush used to draw a well from its selection kind and a color index. In-range
 * non-negative indices select from the rainbow list loaded once from application resources.
 * Negative indices other than int.MinValue give a copy of the selection brush with opacity derived
 * from the index, and every other index gives the selection brush itself.
 */
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ASSIST_Plus.Utils
{
    /// <summary>
    /// Liefert die Farben für die Darstellung der Wells.
    /// </summary>
    public class WellColorConverter
    {
        /// <summary>
        /// Filled by the static initializer, so Application.Current and this resource must exist
        /// when the class is first used.
        /// </summary>
        private static List<SolidColorBrush> _colorArray =
            (Application.Current.FindResource("RaindbowColorList") as Array).Cast<SolidColorBrush>().ToList();

        private static Dictionary<WellSelection, SolidColorBrush> _selectionBrushCache =
            new Dictionary<WellSelection, SolidColorBrush>();

        public static SolidColorBrush CreateColorBrush(WellSelection selection, int colorIndex)
        {
            if (colorIndex >= 0 && colorIndex < _colorArray.Count)
            {
                return _colorArray[colorIndex];
            }
            if (colorIndex < 0 && colorIndex != int.MinValue)
            {
                // The cached brush is shared, so it is cloned before its opacity changes; an index
                // of -40 gives opacity 0.4.
                var brush = GetSelectionColor(selection).Clone();
                brush.Opacity = colorIndex / -100.0; // in percent gedrückt
                return brush;
            }

            return GetSelectionColor(selection);
        }

        public static SolidColorBrush GetSelectionColor(WellSelection selection)
        {
            // Aus Cache holen
            if (!_selectionBrushCache.TryGetValue(selection, out var result))
            {
                var attribute = selection.GetAttribute<DescriptionAttribute>();

                if (attribute != null)
                {
                    // Key mit Attribute-Value aus Dictionary suchen
                    result = Application.Current.FindResource(attribute.Description) as
                             SolidColorBrush;
                    // Only values with a Description attribute are cached; values without one get
                    // Brushes.Red on every call without caching.
                    _selectionBrushCache[selection] = result;
                }
                else
                    result = Brushes.Red;
            }

            return result;
        }
    }
}
