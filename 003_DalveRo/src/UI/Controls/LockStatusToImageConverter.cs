/*
 * Converts a LockStatus binding value to the matching lock icon from ImageProvider, for one-way
 * bindings only.
 */
using System;
using System.Windows.Data;

using DalveRo.UI.Services;

namespace DalveRo.UI.Controls
{
    class LockStatusToImageConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value skips the switch and gets the no-lock image.
            if (value != null)
            {
                // The unboxing cast throws if the value is not a LockStatus. Any LockStatus member
                // not listed falls through to NoLockImage.
                switch ((LockStatus)value)
                {
                    case LockStatus.MY_LOCK:
                        return ImageProvider.Instance.MyLockImage;
                    case LockStatus.HE_LOCK:
                        return ImageProvider.Instance.OTLockImage;
                    case LockStatus.CMS_LOCK:
                        return ImageProvider.Instance.CmsLockImage;
                    case LockStatus.LOCAL_LOCK:
                        return ImageProvider.Instance.LocalLockImage;
                }
            }
            return ImageProvider.Instance.NoLockImage;
        }

        /// <summary>
        /// The converter only converts toward the image, never back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
