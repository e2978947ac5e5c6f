/*
 * Maps a video resolution setting to an index from 0 to 3 and maps a chosen index back to the
 * enum.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Evnelia.Model.Core;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VideoResolutionConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing the string form accepts the enum value itself or its name; a null value
            // throws.
            var resolution = (VideoResolution)Enum.Parse(typeof(VideoResolution), value.ToString());
            switch (resolution)
            {
                case VideoResolution.Unknown:
                    return 0;

                case VideoResolution.Landscape:
                    return 1;

                case VideoResolution.LetterboxScreen:
                    return 2;

                case VideoResolution.StandardLandscape:
                    return 3;

                // Unknown and any unlisted member both give 0.
                default:
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enum.ToObject picks the member by underlying number, not by the order used above,
            // and a number with no member still yields a value of the enum type.
            var value2 = int.Parse(value.ToString());
            return Enum.ToObject(typeof(VideoResolution), value2);
        }

        #endregion Implementation of IValueConverter
    }
}
