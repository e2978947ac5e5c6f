/*
 * Computes the count-weighted mean of a set of ratings and formats it as text, with no decimals
 * for a whole score and one decimal otherwise.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.GameStore.Models;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class UserReviewsToAverageScoreConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Fixed culture for the one-decimal case, so the decimal mark does not follow the user's
        /// culture.
        /// </summary>
        private static IFormatProvider _formatProvider = CultureInfo.CreateSpecificCulture("en");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rates = value as IEnumerable<Rating>;
            if (rates == null)
            {
                // A null or non-rating input yields the integer 0, not a string.
                return 0;
            }

            var totalScore = 0.0;
            var totalCount = 0.0;
            foreach (var rate in rates)
            {
                // Calculate the user rating score
                var sum = rate.Count * rate.Score;
                totalScore += sum;
                totalCount += rate.Count;
            }

            // With no ratings this division gives NaN, which the next check replaces with 0.
            var score = totalScore / totalCount;
            if (totalCount == 0.0)
            {
                score = 0.0;
            }

            // Example: count 2 at score 5 and count 1 at score 4 give 14 / 3 ≈ 4.67, shown as
            // "4.7"; count 2 at score 4 gives 8 / 2 = 4, shown as "4".
            if ((int)score == score)
            {
                return score.ToString("f0");
            }
            return score.ToString("f1", _formatProvider);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Implementation of IValueConverter
    }
}
