/*
 * Maps a user gender setting to a numeric index for binding and maps an index back to the enum.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Evnelia.Model.SSO;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class UserGenderConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed from its string form, so either an enum value or its name works;
            // a null value throws.
            var userGender = (UserGender)Enum.Parse(typeof(UserGender), value.ToString());
            switch (userGender)
            {
                case UserGender.Secret:
                    return 0;

                case UserGender.Male:
                    return 1;

                // Every other member gives index 0, the same as Secret.
                default:
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The index is turned back into the member whose underlying number equals it, so 1
            // gives the member numbered 1, whatever Convert mapped to 1.
            var value2 = int.Parse(value.ToString());
            return Enum.ToObject(typeof(UserGender), value2);
        }

        #endregion Implementation of IValueConverter
    }
}
