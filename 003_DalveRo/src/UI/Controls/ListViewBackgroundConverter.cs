/*
 * WPF value converter that colors ListView rows from each item container's position in its
 * ListView: White for even indexes and AliceBlue for odd ones. Only the forward direction is
 * provided.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace DalveRo.UI.Controls
{
    internal sealed class ListViewBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            ListViewItem item = value as ListViewItem;
            ListView view = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            int index = view.ItemContainerGenerator.IndexFromContainer(item);
            // Index 0 gives White, 1 AliceBlue and 2 White. A container the generator does not
            // know gives -1, and -1 % 2 is -1 in C#, so it also gets AliceBlue.
            if (index % 2 != 0)
            {
                return Brushes.AliceBlue;
            }
            else
            {
                return Brushes.White;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
