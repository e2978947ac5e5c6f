/*
 * Turns a list of enum-like values into one localized, separated string, looking each item up in
 * string resources by its type's full name and its own text.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Ixtelin.Evnelia.Services;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VREnumsToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumerable = value as IEnumerable;
            if (enumerable == null)
            {
                // A non-enumerable value gives the literal text Error, while an empty list gives
                // an empty string.
                return "Error";
            }

            var enumerable2 = enumerable.Cast<object>();
            if (!enumerable2.Any())
            {
                return string.Empty;
            }

            // The separator is the first non-empty piece of the parameter split on semicolons, so
            // " / ;x" gives " / "; with no such piece it is a comma and space.
            var seperator = ((parameter as string) ?? string.Empty).Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? ", ";
            // The type name comes from the first item only, so every item is looked up under that
            // type, e.g. key "Ns.Kind.Member".
            var typeFullName = enumerable2.First().GetType().FullName;
            var sb = new StringBuilder();
            foreach (var item in enumerable2)
            {
                // Find the Resource from Specific Language.
                var resourceValue = UtilityHelper.GetStringResources($"{typeFullName}.{item}");

                // Items with no resource text are dropped rather than shown raw.
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    sb.Append(seperator);
                    sb.Append(resourceValue);
                }
            }
            // Removes the separator put before the first kept item; if none was kept the result is
            // empty.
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
