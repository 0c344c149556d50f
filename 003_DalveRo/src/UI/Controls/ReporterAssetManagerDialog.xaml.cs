/*
 * A WPF value converter that shows a repository entry as a backslash-separated path relative to
 * the module's repository URL. If the base is "R/", then "R/a/b" is shown as "a\b". Values that do
 * not start with the base are passed through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DalveRo.UI.Controls
{
    internal sealed class ReporterEntryNameConverter : IValueConverter
    {        

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string baseUrl = Module.Instance.DataProvider.RepositoryUrl;
            string str = value.ToString();
            if (str.StartsWith(baseUrl))
            {
                str = str.Remove(0, baseUrl.Length).Replace('/', '\\');
            }
            return str;
        }

        /// <summary>
        /// Converting back is not supported, so a binding that writes a value back through this
        /// converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The converter keeps no state, so this one shared instance serves every binding.
        /// </summary>
        public static readonly ReporterEntryNameConverter Instance = new ReporterEntryNameConverter();
    }
}
