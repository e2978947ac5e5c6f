/*
 * Converts a month number into its display name, looked up in application resources under keys
 * Month1 to Month12, for one-way binding only.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Ixtelin.Evnelia.Model;
    using Ixtelin.Evnelia.ViewModel;
    
    public class MonthToStringConverter : IValueConverter
    {
        #region Method

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            // The value is matched by its string form, so the integer 3 gives "3" and the Month3
            // resource; "03", " 3" or a full DateTime match no case and fall through to the empty
            // string.
            switch (value.ToString().ToLower())
            {
                case "1":  
                    return Application.Current.Resources["Month1"];
                case "2":
                    return Application.Current.Resources["Month2"];
                case "3":
                    return Application.Current.Resources["Month3"];
                case "4":
                    return Application.Current.Resources["Month4"]; 
                case "5":
                    return Application.Current.Resources["Month5"];
                case "6":
                    return Application.Current.Resources["Month6"]; 
                case "7":
                    return Application.Current.Resources["Month7"]; 
                case "8":
                    return Application.Current.Resources["Month8"];
                case "9":
                    return Application.Current.Resources["Month9"];
                case "10":             
                    return Application.Current.Resources["Month10"];
                case "11":           
                    return Application.Current.Resources["Month11"];
                case "12":            
                    return Application.Current.Resources["Month12"];
            }
            return "";

        }

        /// <summary>
        /// Reverse conversion is not supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

    }
}
