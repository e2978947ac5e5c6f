/*
 * Turns a length in seconds into text of hours, minutes and seconds, each followed by a unit title
 * read from application resources when the converter is created.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VideoDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; other types throw on the cast.
            var timeSpan = TimeSpan.FromSeconds((double)value);
            var strDuration = new StringBuilder();

            // Hours is the hour component, 0 to 23, and zero parts are left out: 3725 seconds give
            // "1 {hour} 2 {min} 5 {sec} " with a trailing space, and under one second gives an
            // empty string.
            if (timeSpan.Hours > 0)
            {
                strDuration.AppendFormat("{0} {1} ", timeSpan.Hours, _hourTitle);
            }

            if (timeSpan.Minutes > 0)
            {
                strDuration.AppendFormat("{0} {1} ", timeSpan.Minutes, _minTitle);
            }

            if (timeSpan.Seconds > 0)
            {
                strDuration.AppendFormat("{0} {1} ", timeSpan.Seconds, _secTitle);
            }

            return strDuration.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #region Properties

        /// <summary>
        /// These initializers run at construction, so Application.Current must exist by then; a
        /// missing key leaves a null title.
        /// </summary>
        private object _hourTitle = Application.Current.Resources["HourTitle"];
        private object _minTitle = Application.Current.Resources["MinTitle"];
        private object _secTitle = Application.Current.Resources["SecondTitle"];

        #endregion Properties
    }
}
