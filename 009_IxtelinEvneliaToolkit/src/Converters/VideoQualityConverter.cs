/*
 * Maps a video quality setting to an index from 0 to 4 and maps a chosen index back to the enum.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Evnelia.Model.Core;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VideoQualityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing the string form accepts the enum value itself or its name; an unknown name
            // throws.
            var quality = (VideoQuality)Enum.Parse(typeof(VideoQuality), value.ToString());
            switch (quality)
            {
                case VideoQuality.Automatic:
                    return 0;

                case VideoQuality.Low:
                    return 1;

                case VideoQuality.Medium:
                    return 2;

                case VideoQuality.High:
                    return 3;

                case VideoQuality.Highest:
                    return 4;

                // Members outside the five listed fall back to index 0, the same as Automatic.
                default:
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The index becomes the member with that underlying number, so the round trip holds
            // only where each member's number equals its index.
            var value2 = int.Parse(value.ToString());
            return Enum.ToObject(typeof(VideoQuality), value2);
        }

        #endregion Implementation of IValueConverter
    }
}
