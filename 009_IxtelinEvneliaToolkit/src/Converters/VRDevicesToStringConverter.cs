/*
 * Joins the names of a list of devices into one line, separated by the binding parameter or by a
 * comma and space.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Ixtelin.VR;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VRDevicesToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enums = value as IEnumerable<Device>;
            if (enums == null)
            {
                // Anything that is not a device list passes through unchanged.
                return value;
            }

            // Semicolons are removed from the parameter; a parameter that is not a string throws
            // on the cast.
            var seperator = ((string)parameter ?? ", ").Replace(";", string.Empty);
            var sb = new StringBuilder();
            foreach (var item in enums)
            {
                // Devices without a name are skipped, and each kept name is preceded by the
                // separator.
                if (!string.IsNullOrEmpty(item.Name))
                {
                    sb.Append(seperator);
                    sb.Append(item.Name);
                }
            }
            // Drops the leading separator: names A and B build ", A, B" and return "A, B"; with no
            // names the result is an empty string.
            if (sb.Length > seperator.Length)
            {
                sb.Remove(0, seperator.Length);
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Implementation of IValueConverter
    }
}
