/*
 * Formats a byte count as GB, MB, KB or bytes with one decimal place.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class StorageSizeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value returns the number 0, not a string. A negative count returns "--".
            if (value == null)
                return 0;
            var longValue = long.Parse(value.ToString());
            if (longValue < 0)
                return "--";
            // The thresholds multiply 1000 by powers of 1024, but the division uses powers of
            // 1024. So 1,048,576,000 bytes passes the GB threshold and shows as "1.0 GB", since it
            // is about 0.977 GiB.
            long GigaByte = 1000 * 1024 * 1024;
            long MegaByte = 1000 * 1024;
            long KiloByte = 1000;

            if (longValue >= GigaByte)
            {
                return string.Format("{0:N1} GB", longValue / (1024d * 1024 * 1024));
            }
            else if (longValue >= MegaByte)
            {
                return string.Format("{0:N1} MB", longValue / (1024d * 1024));
            }
            else if (longValue >= KiloByte)
            {
                return string.Format("{0:N1} KB", longValue / 1024d);
            }
            // Counts below 1000 keep a ".0", so 512 becomes "512.0 byte".
            return string.Format("{0:0.0} byte", longValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
