/*
 * A multi-value converter that yields true only when exactly two values are bound and both are
 * non-empty strings.
 */
using System;

using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace DalveRo.UI.Dialogs
{
    [ComVisibleAttribute(false)]
    public sealed class LoginDialogConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (values != null && values.Length == 2){
                try{
                    // A null value counts as empty. A non-string value throws
                    // InvalidCastException, which is caught, so the result stays false. For
                    // example, ("a", "") gives false.
                    result = !string.IsNullOrEmpty((string)values[0]) && !string.IsNullOrEmpty((string)values[1]);
                }catch(System.InvalidCastException){}
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
