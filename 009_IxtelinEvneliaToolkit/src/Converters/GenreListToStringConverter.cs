/*
 * Joins a list of GameGenres into one comma-separated string of localized names. Each name is
 * looked up with a key built from the enum's full type name and the member. An optional parameter
 * is appended after the list. Anything that is not an IList<GameGenres> is returned unchanged.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class GenreListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList<GameGenres>)
            {
                var genres = value as IList<GameGenres>;
                string headName = typeof(GameGenres).FullName;
                var sb = new StringBuilder();
                foreach (var g in genres)
                {
                	string name = UtilityHelper.GetStringResources(string.Format("{0}.{1}", 
                		headName, g));
                	sb.AppendFormat("{0}, ", name);
                }
                // Each genre adds at least ", ", so this holds only when the list had items. An
                // empty list yields an empty string with no parameter. For [Action, RPG] and
                // parameter "|", the result is "Action, RPG   |   " with the localized names.
                if (sb.Length > 1)
                {
                	sb = sb.Remove(sb.Length - 2, 2);
                    if (parameter != null)
                    	sb.AppendFormat("   {0}   ", parameter);
                }
                return sb.ToString();
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
