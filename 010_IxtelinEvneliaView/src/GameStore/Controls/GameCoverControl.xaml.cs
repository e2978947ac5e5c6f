/*
 * Shows one game as a cover tile whose price, discount, coupon and availability data arrive
 * through dependency properties bound by a parent view. The one derived value is IsFreePrice. The
 * change callbacks of Discount, IsReleased, IsUnshelved and IsCurrentRegionSupported each call
 * UpdateFreePriceText, which recomputes the flag from all four current values, so the result does
 * not depend on the order they are set in. Command and CommandParameter are only stored for
 * binding. Changes to IsCouponExpired go to a protected virtual hook that is empty here.
 */
using Ixtelin.GameStore.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    public partial class GameCoverControl : UserControl
    {
        #region PropertyName constants
        /// <summary>
        /// These constants feed the Register calls below, so registered names match the wrapper
        /// properties. Bindings locate a property through its registered name, so a constant and
        /// its wrapper must be renamed together.
        /// </summary>
        public const string TotalCouponCountPropertyName = "TotalCouponCount";
        public const string RemainingCouponCountPropertyName = "RemainingCouponCount";
        public const string ImageSourcePropertyName = "ImageSource";
        public const string DiscountPropertyName = "Discount";
        public const string IsFreePricePropertyName = "IsFreePrice";
        public const string OriginalPricePropertyName = "OriginalPrice";
        public const string SourceOriginalPricePropertyName = "SourceOriginalPrice";
        public const string DiscountPricePropertyName = "DiscountPrice";
        public const string SourceDiscountPricePropertyName = "SourceDiscountPrice";
        public const string GameContentTypePropertyName = "GameContentType";
        public const string GameTypePropertyName = "GameType";
        public const string IsReleasedPropertyName = "IsReleased";
        public const string IsUnshelvedPropertyName = "IsUnshelved";
        public const string IsCurrentRegionSupportedPropertyName = "IsCurrentRegionSupported";
        public const string IsShowCouponCountPropertyName = "IsShowCouponCount";
        public const string OriginalISOCurrencySymbolPropertyName = "OriginalISOCurrencySymbol";
        public const string SaveAmountPropertyName = "SaveAmount";
        public const string IsShowPercentPropertyName = "IsShowPercent";
        public const string CommandPropertyName = "Command";
        public const string CommandParameterPropertyName = "CommandParameter";
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Both counts default to 0 and are stored as given, with no check that remaining stays
        /// within the total.
        /// </summary>
        public static readonly DependencyProperty TotalCouponCountProperty = DependencyProperty.Register(TotalCouponCountPropertyName, typeof(int), typeof(GameCoverControl), new PropertyMetadata(0));

        public static readonly DependencyProperty RemainingCouponCountProperty = DependencyProperty.Register(RemainingCouponCountPropertyName, typeof(int), typeof(GameCoverControl), new PropertyMetadata(0));

        /// <summary>
        /// Held as a plain string; this class performs no conversion or validation of it.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(ImageSourcePropertyName, typeof(string), typeof(GameCoverControl), new PropertyMetadata(null));

        /// <summary>
        /// The inline callback recomputes IsFreePrice on every change of Discount. The as-cast
        /// yields this control because the property is registered on GameCoverControl.
        /// </summary>
        public static readonly DependencyProperty DiscountProperty = DependencyProperty.Register(DiscountPropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0, (sender, e) => (sender as GameCoverControl).UpdateFreePriceText()));

        /// <summary>
        /// Its false default matches what UpdateFreePriceText returns for the other defaults
        /// (Discount 0.0, IsReleased false), so the flag is already consistent before any callback
        /// fires.
        /// </summary>
        public static readonly DependencyProperty IsFreePriceProperty = DependencyProperty.Register(IsFreePricePropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false));

        /// <summary>
        /// Original and discount prices each come in a plain and a Source-prefixed form; this class
        /// stores all four without relating them to each other or to Discount.
        /// </summary>
        public static readonly DependencyProperty OriginalPriceProperty = DependencyProperty.Register(OriginalPricePropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SourceOriginalPriceProperty = DependencyProperty.Register(SourceOriginalPricePropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DiscountPriceProperty = DependencyProperty.Register(DiscountPricePropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SourceDiscountPriceProperty = DependencyProperty.Register(SourceDiscountPricePropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Both enum properties default to FullGame and Game and have no callback, so they play
        /// no part in the free-price decision.
        /// </summary>
        public static readonly DependencyProperty GameContentTypeProperty = DependencyProperty.Register(GameContentTypePropertyName, typeof(GameContentTypes), typeof(GameCoverControl), new PropertyMetadata(GameContentTypes.FullGame));
        public static readonly DependencyProperty GameTypeProperty = DependencyProperty.Register(GameTypePropertyName, typeof(GameTypes), typeof(GameCoverControl), new PropertyMetadata(GameTypes.Game));

        /// <summary>
        /// Defaults to false, which on its own keeps IsFreePrice false; a title can show as free
        /// only after the source sets this to true.
        /// </summary>
        public static readonly DependencyProperty IsReleasedProperty = DependencyProperty.Register(IsReleasedPropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false, (sender, e) => (sender as GameCoverControl).UpdateFreePriceText()));

        /// <summary>
        /// Defaults to false, so it does not block a free price; setting it true forces IsFreePrice
        /// to false.
        /// </summary>
        public static readonly DependencyProperty IsUnshelvedProperty = DependencyProperty.Register(IsUnshelvedPropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false, (sender, e) => (sender as GameCoverControl).UpdateFreePriceText()));

        /// <summary>
        /// Also defaults to false, and so also blocks a free price until the source sets it to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsCurrentRegionSupportedProperty = DependencyProperty.Register(IsCurrentRegionSupportedPropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false, (sender, e) => (sender as GameCoverControl).UpdateFreePriceText()));

        public static readonly DependencyProperty IsShowCouponCountProperty = DependencyProperty.Register(IsShowCouponCountPropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(true));

        public static readonly DependencyProperty OriginalISOCurrencySymbolProperty = DependencyProperty.Register(OriginalISOCurrencySymbolPropertyName, typeof(string), typeof(GameCoverControl), new PropertyMetadata(null));

        /// <summary>
        /// Stored as sent; it is not computed here from OriginalPrice and DiscountPrice.
        /// </summary>
        public static readonly DependencyProperty SaveAmountProperty = DependencyProperty.Register(SaveAmountPropertyName, typeof(double), typeof(GameCoverControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsShowPercentProperty = DependencyProperty.Register(IsShowPercentPropertyName, typeof(bool), typeof(GameCoverControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsShowCouponShortTitleProperty = DependencyProperty.Register("IsShowCouponShortTitle", typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false));

        /// <summary>
        /// The only flag in this class routed through a named static callback to an overridable
        /// hook.
        /// </summary>
        public static readonly DependencyProperty IsCouponExpiredProperty = DependencyProperty.Register("IsCouponExpired", typeof(bool), typeof(GameCoverControl), new PropertyMetadata(false, IsCouponExpiredChanged));

        public static readonly DependencyProperty CouponShortTitleProperty = DependencyProperty.Register("CouponShortTitle", typeof(string), typeof(GameCoverControl), new PropertyMetadata(null));

        /// <summary>
        /// Stored only; this class never calls Execute or CanExecute on it.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(CommandPropertyName, typeof(ICommand), typeof(GameCoverControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(CommandParameterPropertyName, typeof(object), typeof(GameCoverControl), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// Registration, with all defaults, has already run in the static initializers before
        /// InitializeComponent loads the markup.
        /// </summary>
        public GameCoverControl()
        {
            this.InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Plain wrappers over GetValue and SetValue. Setting through a wrapper and setting through
        /// a binding both trigger the registered callbacks, which is why the free-price logic lives
        /// in the metadata and not in any setter.
        /// </summary>
        public int TotalCouponCount
        {
            get
            {
                return (int)GetValue(TotalCouponCountProperty);
            }
            set
            {
                SetValue(TotalCouponCountProperty, value);
            }
        }

        public int RemainingCouponCount
        {
            get
            {
                return (int)GetValue(RemainingCouponCountProperty);
            }
            set
            {
                SetValue(RemainingCouponCountProperty, value);
            }
        }

        public string ImageSource
        {
            get
            {
                return (string)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public double Discount
        {
            get
            {
                return (double)GetValue(DiscountProperty);
            }
            set
            {
                SetValue(DiscountProperty, value);
            }
        }

        /// <summary>
        /// Sets IsFreePrice to true only when all four conditions hold: Discount of at least 100,
        /// released, not unshelved, and region supported; any one failing gives false. For example,
        /// Discount 100 with IsReleased true, IsUnshelved false and IsCurrentRegionSupported true
        /// yields true, while Discount 99.5 with the same flags yields false. Every input is read
        /// on each call, so the result is the same whichever property changed last.
        /// </summary>
        private void UpdateFreePriceText()
        {
            // The test is Discount < 100, so 100 itself counts as free and values above 100 are
            // accepted as well.
            if (Discount < 100 ||
                !IsReleased ||
                IsUnshelved ||
                !IsCurrentRegionSupported)
            {
                // Writing false when the flag is already false raises no change notification,
                // since dependency properties notify only when the value actually changes.
                IsFreePrice = false;
                return;
            }
            IsFreePrice = true;
        }

        /// <summary>
        /// The setter is private, so outside code cannot assign the flag through this wrapper; its
        /// value follows the four inputs.
        /// </summary>
        public bool IsFreePrice
        {
            get
            {
                return (bool)GetValue(IsFreePriceProperty);
            }
            private set
            {
                SetValue(IsFreePriceProperty, value);
            }
        }

        public double OriginalPrice
        {
            get
            {
                return (double)GetValue(OriginalPriceProperty);
            }
            set
            {
                SetValue(OriginalPriceProperty, value);
            }
        }

        public double SourceOriginalPrice
        {
            get
            {
                return (double)GetValue(SourceOriginalPriceProperty);
            }
            set
            {
                SetValue(SourceOriginalPriceProperty, value);
            }
        }

        public double DiscountPrice
        {
            get
            {
                return (double)GetValue(DiscountPriceProperty);
            }
            set
            {
                SetValue(DiscountPriceProperty, value);
            }
        }

        public double SourceDiscountPrice
        {
            get
            {
                return (double)GetValue(SourceDiscountPriceProperty);
            }
            set
            {
                SetValue(SourceDiscountPriceProperty, value);
            }
        }

        public GameContentTypes GameContentType
        {
            get
            {
                return (GameContentTypes)GetValue(GameContentTypeProperty);
            }
            set
            {
                SetValue(GameContentTypeProperty, value);
            }
        }

        public GameTypes GameType
        {
            get
            {
                return (GameTypes)GetValue(GameTypeProperty);
            }
            set
            {
                SetValue(GameTypeProperty, value);
            }
        }

        /// <summary>
        /// A change here recomputes IsFreePrice through the registered callback, whether it comes
        /// from this setter or from a binding.
        /// </summary>
        public bool IsReleased
        {
            get
            {
                return (bool)GetValue(IsReleasedProperty);
            }
            set
            {
                SetValue(IsReleasedProperty, value);
            }
        }

        public bool IsUnshelved
        {
            get
            {
                return (bool)GetValue(IsUnshelvedProperty);
            }
            set
            {
                SetValue(IsUnshelvedProperty, value);
            }
        }

        /// <summary>
        /// A change here also recomputes IsFreePrice; an unsupported region always yields false.
        /// </summary>
        public bool IsCurrentRegionSupported
        {
            get
            {
                return (bool)GetValue(IsCurrentRegionSupportedProperty);
            }
            set
            {
                SetValue(IsCurrentRegionSupportedProperty, value);
            }
        }

        public bool IsShowCouponCount
        {
            get
            {
                return (bool)GetValue(IsShowCouponCountProperty);
            }
            set
            {
                SetValue(IsShowCouponCountProperty, value);
            }
        }

        /// <summary>
        /// Null by default; this class does not check the symbol against the prices it accompanies.
        /// </summary>
        public string OriginalISOCurrencySymbol
        {
            get
            {
                return (string)GetValue(OriginalISOCurrencySymbolProperty);
            }
            set
            {
                SetValue(OriginalISOCurrencySymbolProperty, value);
            }
        }

        public double SaveAmount
        {
            get
            {
                return (double)GetValue(SaveAmountProperty);
            }
            set
            {
                SetValue(SaveAmountProperty, value);
            }
        }

        public bool IsShowPercent
        {
            get
            {
                return (bool)GetValue(IsShowPercentProperty);
            }
            set
            {
                SetValue(IsShowPercentProperty, value);
            }
        }

        /// <summary>
        /// Independent of CouponShortTitle; setting this to true while the title is null is not
        /// prevented here.
        /// </summary>
        public bool IsShowCouponShortTitle
        {
            get
            {
                return (bool)GetValue(IsShowCouponShortTitleProperty);
            }
            set
            {
                SetValue(IsShowCouponShortTitleProperty, value);
            }
        }

        /// <summary>
        /// A change here fires IsCouponExpiredChanged, which forwards the new and old values to
        /// OnIsCouponExpiredChanged.
        /// </summary>
        public bool IsCouponExpired
        {
            get
            {
                return (bool)GetValue(IsCouponExpiredProperty);
            }
            set
            {
                SetValue(IsCouponExpiredProperty, value);
            }
        }

        public string CouponShortTitle
        {
            get
            {
                return (string)GetValue(CouponShortTitleProperty);
            }
            set
            {
                SetValue(CouponShortTitleProperty, value);
            }
        }
        #endregion

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Left untyped as object so any value, including null, can be bound for whoever executes
        /// Command.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Unboxes both values as bool and forwards them, new value first; obj is this control or a
        /// subclass, since the property is registered on this type.
        /// </summary>
        private static void IsCouponExpiredChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as GameCoverControl).OnIsCouponExpiredChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Empty here, so an expiry change has no code-side effect in this class; a subclass
        /// overrides this to react.
        /// </summary>
        protected virtual void OnIsCouponExpiredChanged(bool newValue, bool oldValue)
        {

        }
    }
}
