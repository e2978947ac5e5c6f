/*
 * Maps a share command to the icon resource drawn for its target service, looked up in the
 * application's resources. Any other value, including null, gives null, so no icon is shown.
 */
using System;
using Ixtelin.Evnelia.Model.Community;
using System.Windows.Data;
using System.Windows;

namespace Ixtelin.Evnelia.View.Community
{
    public class ShareTypeToIconConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is ShareCommandType))
                return null;
            switch ((ShareCommandType) value)
            {
                case ShareCommandType.SharePictureToTwitter:
                    return Application.Current.Resources["Twitter.Path"];
                case ShareCommandType.ShareVideoToYouTube:
                    return Application.Current.Resources["YouTube.Path"];
                // Both Facebook command types share a single icon.
                case ShareCommandType.ShareScreenshotToFacebook:
                case ShareCommandType.ShareVideoToFacebook:
                    return Application.Current.Resources["Facebook.Path"];
            }
            // Reached by command types that have no case above.
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported; writing back through this converter throws.
            throw new NotImplementedException();
        }

        #endregion
    }
}
