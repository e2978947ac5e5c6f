/*
 * Builds a comma-separated list of store names from three flags, one per distributor, each name
 * read from string resources.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using System.Text;
using Ixtelin.Evnelia.Services;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class WishlistUnconnectPlatToStringConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of values gives null; the three flags must come in the fixed order
            // of the keys below.
            if (values.Length == 3)
            {
                StringBuilder sb = new StringBuilder();

                // Each value must be a boxed bool, or the cast throws.
                if ((bool)values[0])
                {
                    sb.Append(UtilityHelper.GetStringResources("Ixtelin.GameStore.Models.GameDistributors.Steam"));
                }

                if ((bool)values[1])
                {
                    // The comma goes in only after text already written, so flags false, true,
                    // true give the second and third names joined by ", "; if an earlier resource
                    // is empty, no comma comes before the next name.
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(UtilityHelper.GetStringResources("Ixtelin.GameStore.Models.GameDistributors.GOG"));
                }

                if ((bool)values[2])
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(UtilityHelper.GetStringResources("Ixtelin.GameStore.Models.GameDistributors.GamersGate"));
                }

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Implementation of IMultiValueConverter
    }
}
