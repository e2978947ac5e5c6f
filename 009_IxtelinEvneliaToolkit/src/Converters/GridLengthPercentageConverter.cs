/*
 * Splits a row into left, middle and right star-sized grid lengths from three boxed long values:
 * value, visual and total. The parameter picks which part to compute, so the same binding is used
 * three times with parameters 0, 1 and 2. Each part is a fraction of total. When value and visual
 * fit inside total, the three parts add up to one star.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    public class GridLengthPercentageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing casts require boxed longs; an int or double throws
            // InvalidCastException.
            var value = (long)values[0];
            var visual = (long)values[1];
            var total = (long)values[2];
    
            // The parameter must be an integer string; anything else makes int.Parse throw.
            int mode = int.Parse(parameter.ToString());
            // ignore all calculation when total is zero
            // to avoid "devided by zero" exception
            if (total == 0)
            	return new GridLength(0, GridUnitType.Pixel);
            // With value 20, visual 30 and total 100, the parts are 0.2, 0.3 and 0.5 stars. With
            // value 80 and visual 30, the middle part shrinks to (100 - 80) / 100 = 0.2 and the
            // right part is 0.
            switch (mode)
            {
            	case 0:
            		// left part use value as point
            		if (value > total)
            			return new GridLength(1.0, GridUnitType.Star);
            		else
            			return new GridLength(value / (double)total, GridUnitType.Star);
            	case 1:
            		// mid part use visual as point
            		if (value > total)
            			return new GridLength(0, GridUnitType.Star);
            		else if (visual + value < total)
            			return new GridLength((double)visual / total, GridUnitType.Star);
            		else
            			return new GridLength((double)(total - value) / total, GridUnitType.Star);
            	case 2:
            		// auto sizing right part
            		if (visual + value < total)
            			return new GridLength((double)(total - value - visual) / total, GridUnitType.Star);
            		else
            			return new GridLength(0, GridUnitType.Star);
            	default:
            		return new GridLength(0, GridUnitType.Star);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
