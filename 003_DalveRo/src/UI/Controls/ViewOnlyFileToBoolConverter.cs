/*
 * A one-way WPF converter that yields true when a file should be view-only, meaning its lock
 * status is anything other than MY_LOCK.
 */
using System;
using System.Windows.Data;

namespace DalveRo.UI.Controls
{
    internal sealed class ViewOnlyFileToBoolConverter : IValueConverter
    {
        /// <summary>
        /// A single shared instance that bindings can reference instead of creating a new
        /// converter.
        /// </summary>
        public static readonly ViewOnlyFileToBoolConverter Instance = new ViewOnlyFileToBoolConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value gives false.
            if (value == null)
                return false;
            RepoFile repoFile = value as RepoFile;
                return !(repoFile.LockStatus == LockStatus.MY_LOCK);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
