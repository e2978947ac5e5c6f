/*
 * Turns a progress value into a sweep angle in degrees, for drawing a circular progress bar.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class ProgressBarPercentageToAngleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <param name="values">the percentage value = values[0]</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof (double))
            {
                throw new ArgumentException("target type must be double", "targetType");
            }

            // A missing or null first value counts as 0, giving a 0° angle. Otherwise its string
            // form is read with double.Parse.
            var percentageInDecimal = 0.0;
            if (values.Length >0 && values[0] != null)
                percentageInDecimal = double.Parse(values[0].ToString());

            if (values.Length > 1 && values[1] is ProgressBar)
            {
                var progressBar = values[1] as ProgressBar;

                percentageInDecimal = GetProgressBarPercentage(percentageInDecimal, progressBar);
            }

            
            // A fraction of 1 maps to a full circle. For example, a bar with Minimum 0, Maximum
            // 100 and value 25 gives 0.25, which is 90°. Without a bar, a value of 0.25 also gives
            // 90°.
            return percentageInDecimal*360;
        }

        public object[] ConvertBack(
          object angle,
          Type[] targetTypes,
          object parameter,
          CultureInfo culture)
        {
            throw new InvalidOperationException("can not convert back");
        }

        #endregion IMultiValueConverter Members

        /// <summary>
        /// Normalizes a value to 0..1 within the bar's range. A value outside Minimum..Maximum
        /// throws instead of being clamped.
        /// </summary>
        double GetProgressBarPercentage(double value, ProgressBar progressBar)
        {
            if (progressBar == null)
            {
                throw new ArgumentNullException("progressBar");
            }

            if (value < progressBar.Minimum || value > progressBar.Maximum)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            return (value - progressBar.Minimum) / (progressBar.Maximum - progressBar.Minimum);
        }
    }
}
