/*
 * A one-way WPF value converter that reports whether the element holding logical focus in the
 * scope passed as value is a ListViewItem. A value that is not a DependencyObject fails the cast
 * and gives false, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DalveRo.UI.Dialogs
{
    sealed class ExportDialogOpenFileConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                IInputElement focusedElement = FocusManager.GetFocusedElement((DependencyObject)value);
                if (focusedElement != null)
                {
                    Type type = focusedElement.GetType();
                    // Matches the exact full type name, so a subclass of ListViewItem gives false.
                    if (type != null && type.FullName.CompareTo("System.Windows.Controls.ListViewItem") == 0)
                    {
                        return true;
                    }
                }
            }
            catch (InvalidCastException)
            {
                // Ignore
            }
            return false;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
                                          CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
