/*
 * A WPF binding converter that turns a string into true when it holds text; it converts one way
 * only.
 */
using System;
using System.Windows.Data;

namespace DalveRo.UI.Controls.Converters
{
    /// <summary>
    /// Converts a string to true when it holds any text.
    /// </summary>
    internal sealed class StringToBoolConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Null, an empty string and any value that is not a string all give false.
            return !String.IsNullOrEmpty(value as String);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Binding back from a bool to a string is not supported.
            throw new NotSupportedException();
        }
    }
}
