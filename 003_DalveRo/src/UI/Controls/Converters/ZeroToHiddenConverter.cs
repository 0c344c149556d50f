/*
 * Maps an integer count to Visibility for WPF bindings. Zero gives Hidden, which keeps the
 * element's layout space, and any other number gives Visible. The binding is one-way, and the
 * static Instance can be shared.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DalveRo.UI.Controls.Converters
{
    /// <summary>
    /// Converts a zero count to hidden visibility
    /// </summary>
    internal sealed class ZeroToHiddenConverter : IValueConverter
    {
        public static readonly ZeroToHiddenConverter Instance = new ZeroToHiddenConverter();

        public ZeroToHiddenConverter()
        {
        }

        public Object Convert(Object value, Type targetType, Object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a boxed int. Any other type throws InvalidCastException, and null
            // throws NullReferenceException.
            int numFiles = (int)value;
            if (numFiles == 0)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
                System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
