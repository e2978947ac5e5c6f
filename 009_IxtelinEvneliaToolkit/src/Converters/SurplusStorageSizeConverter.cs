/*
 * Shows the storage left over, total minus used, with the same unit steps and thresholds as
 * StorageSizeConverter.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class SurplusStorageSizeConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be boxed longs, because unboxing a boxed int to long throws.
            // values[0] is the used amount and values[1] is the total.
            long used = (long)values[0];
            long left = (long)values[1] - used;
            long GigaByte = 1000 * 1024 * 1024;
            long MegaByte = 1000 * 1024;
            long KiloByte = 1000;

            if (left >= GigaByte)
            {
                return string.Format("{0:N1} GB", left  / (1024d * 1024 * 1024));
            }
            else if (left >= MegaByte)
            {
                return string.Format("{0:N1} MB", left  / (1024d * 1024));
            }
            else if (left >= KiloByte)
            {
                return string.Format("{0:N1} KB", left / 1024d);
            }
            else if (left == -1)
                return "--";

            return string.Format("{0:0.0} byte", Math.Max(0L, left));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
