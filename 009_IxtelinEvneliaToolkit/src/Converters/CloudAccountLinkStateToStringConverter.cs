/*
 * Turns a link flag into the text for a cloud account's link or unlink action. The binding's
 * ConverterParameter picks the platform, and only one platform yields any text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class CloudAccountLinkStateToStringConverter : IValueConverter
    {
        /// <summary>
        /// The parameter must hold a SyncCloudPlatform member name, because Enum.Parse reads its
        /// ToString() text. The value is read by parsing its string form as a bool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((SyncCloudPlatform)Enum.Parse(typeof (SyncCloudPlatform), parameter.ToString()))
            {
                // Only ZCS returns text. A linked account (value "True") gets the "UnlinkTitle"
                // resource, and an unlinked one gets "LinkTitle".
                case SyncCloudPlatform.ZCS:
                    if(bool.Parse(value.ToString()))
                        return UtilityHelper.GetStringResources("UnlinkTitle");
                    else
                        return UtilityHelper.GetStringResources("LinkTitle");
                // SteamCloud and OriginCloud give null, as does any other platform that reaches
                // the end of the switch.
                case SyncCloudPlatform.SteamCloud:
                    return null;
                case SyncCloudPlatform.OriginCloud:
                    return null;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
