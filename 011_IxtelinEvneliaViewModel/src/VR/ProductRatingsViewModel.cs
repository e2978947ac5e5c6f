/*
 * Holds how many ratings a product received at each score from 1 to 5, along with their Total. The
 * counts are read once in the constructor from the product's Ratings list, and all setters are
 * private, so the values never change afterwards. Total goes through its setter and raises a
 * notification, while the five score counts are written to their fields directly.
 */
using System;
using System.Linq;
using Ixtelin.Evnelia.Services;
using Ixtelin.VR;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class ProductRatingsViewModel : BaseViewModel
    {
        private Product _product;

        public const string TotalPropertyName = "Total";
        private int _total;
        public int Total
        {
            get
            {
                return _total;
            }
            private set
            {
                if (_total == value)
                {
                    return;
                }
                _total = value;
                RaisePropertyChanged(TotalPropertyName);
            }
        }

        public const string OneCountPropertyName = "OneCount";
        private int _oneCount;
        public int OneCount
        {
            get
            {
                return _oneCount;
            }
            private set
            {
                if (_oneCount == value)
                {
                    return;
                }
                _oneCount = value;
                RaisePropertyChanged(OneCountPropertyName);
            }
        }

        public const string TwoCountPropertyName = "TwoCount";
        private int _twoCount;
        public int TwoCount
        {
            get
            {
                return _twoCount;
            }
            private set
            {
                if (_twoCount == value)
                {
                    return;
                }
                _twoCount = value;
                RaisePropertyChanged(TwoCountPropertyName);
            }
        }

        public const string ThreeCountPropertyName = "ThreeCount";
        private int _threeCount;
        public int ThreeCount
        {
            get
            {
                return _threeCount;
            }
            private set
            {
                if (_threeCount == value)
                {
                    return;
                }
                _threeCount = value;
                RaisePropertyChanged(ThreeCountPropertyName);
            }
        }

        public const string FourCountPropertyName = "FourCount";
        private int _fourCount;
        public int FourCount
        {
            get
            {
                return _fourCount;
            }
            private set
            {
                if (_fourCount == value)
                {
                    return;
                }
                _fourCount = value;
                RaisePropertyChanged(FourCountPropertyName);
            }
        }

        public const string FiveCountPropertyName = "FiveCount";
        private int _fiveCount;
        public int FiveCount
        {
            get
            {
                return _fiveCount;
            }
            private set
            {
                if (_fiveCount == value)
                {
                    return;
                }
                _fiveCount = value;
                RaisePropertyChanged(FiveCountPropertyName);
            }
        }

        /// <summary>
        /// Leaves every count, including Total, at zero.
        /// </summary>
        public ProductRatingsViewModel()
        {
        }

        /// <summary>
        /// A null product throws. A product whose Ratings list is null leaves every count and Total
        /// at zero.
        /// </summary>
        public ProductRatingsViewModel(Product product)
        {
            if (product == null)
            {
                throw new ArgumentNullException("game");
            }

            _product = product;
            var ratings = product.Ratings;

            if (ratings == null)
                return;
           
            // Only the first entry for each score is used. Scores outside 1 to 5 are ignored, and
            // a missing score keeps a count of zero.
            var one = ratings.FirstOrDefault(p => p.Score == 1);
            if (one != null)
            {
                _oneCount = one.Count;
            }

            var two = ratings.FirstOrDefault(p => p.Score == 2);
            if (two != null)
            {
                _twoCount = two.Count;
            }

            var three = ratings.FirstOrDefault(p => p.Score == 3);
            if (three != null)
            {
                _threeCount = three.Count;
            }

            var four = ratings.FirstOrDefault(p => p.Score == 4);
            if (four != null)
            {
                _fourCount = four.Count;
            }

            var five = ratings.FirstOrDefault(p => p.Score == 5);
            if (five != null)
            {
                _fiveCount = five.Count;
            }

            // Total is at least 1. Example: counts 3, 0, 2, 0 and 5 give 10, while a list with no
            // counts above zero gives 1 rather than 0.
            Total = Math.Max(1, _oneCount + _twoCount + _threeCount + _fourCount + _fiveCount);
        }
    }
}
