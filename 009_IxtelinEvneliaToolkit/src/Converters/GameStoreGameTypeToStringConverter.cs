/*
 * Multi-value converter that expects a GameTypes value and a GameContentTypes value in the first
 * two slots, in either order. It returns the localized name of the content type. The resource key
 * is the enum's full type name plus "." plus the member name. Fewer than two values, or any other
 * pair of types, gives an empty string.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using Ixtelin.GameStore.Models;
    using Ixtelin.Evnelia.Services;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    public class GameStoreGameTypeToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 )
            	return string.Empty;
            GameContentTypes ct;
            // The GameTypes value is only used to recognize the pair. Values beyond the first two
            // are ignored.
            if (values[0] is GameTypes
                    && values[1] is GameContentTypes)
            {
            	ct = (GameContentTypes)values[1];
            }
            else if (values[1] is GameTypes
                    && values[0] is GameContentTypes)
            {
            	ct = (GameContentTypes)values[0];
            }
            else
            {
            	return string.Empty;
            }
            return UtilityHelper.GetStringResources(string.Format("{0}.{1}", typeof(GameContentTypes).FullName,
            	Enum.GetName(typeof(GameContentTypes), ct)));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
