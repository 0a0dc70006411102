/*
 * Turns an element shown in a list container into its one-based position as a zero-padded string,
 * using the parameter as the minimum digit count. The position is the element's DataContext looked
 * up among the Items of its RadListBox or ItemsControl visual parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace ASSIST_Plus.Converter
{
    public sealed class ItemToIndexConverter : IValueConverter
    {
        #region Methodes

        #region IValueConverter-Methoden

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no parameter the width is 1, so nothing is padded. With "3", the third item
            // becomes "003".
            parameter = string.IsNullOrEmpty(parameter as string) ? "1" : parameter;

            if (value is RadListBoxItem item)
            {
                RadListBox lb = item.GetVisualParent<RadListBox>();
                // IndexOf yields -1 when the DataContext is not among the items, which becomes
                // position 0.
                int index = lb.Items.IndexOf(item.DataContext) + 1;
                int.TryParse(parameter.ToString(), out int count);
                return index.ToString().PadLeft(count, '0');
            }
            if (value is FrameworkElement element)
            {
                ItemsControl ic = element.GetVisualParent<ItemsControl>();
                int index = ic.Items.IndexOf(element.DataContext) + 1;
                int.TryParse(parameter.ToString(), out int count);
                return index.ToString().PadLeft(count, '0');
            }
            // Anything that is not a FrameworkElement gives the int 0 rather than a string.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
