/*
 * Presents one coupon as a WPF user control whose whole state is pushed in through dependency
 * properties, so a parent view can bind the code, savings, counts, times and status flags onto it.
 * The control computes nothing itself. Its only outbound path is three click handlers, each
 * forwarding to a bound ICommand together with its matching parameter property. Six of the
 * properties have change callbacks that go through a static dispatcher to a protected virtual
 * hook; the hooks are empty here, so a subclass reacts to those changes by overriding them. No
 * call order is required beyond InitializeComponent running in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    /// <summary>
    /// Interaction logic for CouponControl2.xaml
    /// </summary>
    public partial class CouponControl2 : UserControl
    {
        #region Dependency properties
        /// <summary>
        /// No default value is supplied, so the property falls back to the default DateTime until a
        /// binding or setter provides one.
        /// </summary>
        public static readonly DependencyProperty CouponEndTimeProperty = DependencyProperty.Register(CouponEndTimePropertyName, typeof(DateTime), typeof(CouponControl2), new PropertyMetadata());

        /// <summary>
        /// Registered with a literal name rather than a constant. The string must stay equal to the
        /// CouponCloseTime wrapper name, because bindings resolve through the registered name and
        /// never through the CLR property.
        /// </summary>
        public static readonly DependencyProperty CouponCloseTimeProperty = DependencyProperty.Register("CouponCloseTime", typeof(double), typeof(CouponControl2), new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults to DateTime.MaxValue rather than the type default, so an unbound control
        /// reports a server time later than any real date.
        /// </summary>
        public static readonly DependencyProperty CurrentServerTimeProperty = DependencyProperty.Register(CurrentServerTimePropertyName, typeof(DateTime), typeof(CouponControl2), new PropertyMetadata(DateTime.MaxValue));

        public static readonly DependencyProperty HasGrabbedCouponProperty = DependencyProperty.Register(HasGrabbedCouponPropertyName, typeof(bool), typeof(CouponControl2), new PropertyMetadata(false));

        /// <summary>
        /// Remaining and total counts are stored exactly as sent; this class does not check that
        /// remaining lies between 0 and total.
        /// </summary>
        public static readonly DependencyProperty RemainingCouponCountProperty = DependencyProperty.Register(RemainingCouponCountPropertyName, typeof(int), typeof(CouponControl2), new PropertyMetadata(0));

        public static readonly DependencyProperty TotalCouponCountProperty = DependencyProperty.Register(TotalCouponCountPropertyName, typeof(int), typeof(CouponControl2), new PropertyMetadata(0));

        public static readonly DependencyProperty CouponCodeProperty = DependencyProperty.Register(CouponCodePropertyName, typeof(string), typeof(CouponControl2), new PropertyMetadata(null));

        /// <summary>
        /// The default is written as the double literal 0.0 because WPF requires the boxed default
        /// to match typeof(double); PropertyMetadata(0) would box an int and registration would
        /// throw.
        /// </summary>
        public static readonly DependencyProperty CouponSaveProperty = DependencyProperty.Register(CouponSavePropertyName, typeof(double), typeof(CouponControl2), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsBestDealProperty = DependencyProperty.Register("IsBestDeal", typeof(bool), typeof(CouponControl2), new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowCouponCountProperty = DependencyProperty.Register(IsShowCouponCountPropertyName, typeof(bool), typeof(CouponControl2), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so a control with no value for this property reads as sold out until
        /// the source sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsCouponSoldOutProperty = DependencyProperty.Register("IsCouponSoldOut", typeof(bool), typeof(CouponControl2), new PropertyMetadata(true));

        public static readonly DependencyProperty IsPromoExpiredProperty = DependencyProperty.Register("IsPromoExpired", typeof(bool), typeof(CouponControl2), new PropertyMetadata(false));

        /// <summary>
        /// The command and its parameter are separate properties, so the parameter can be bound on
        /// its own and is read at click time, not captured when the command is set.
        /// </summary>
        public static readonly DependencyProperty CopyCouponCommandProperty = DependencyProperty.Register(CopyCouponCommandPropertyName, typeof(ICommand), typeof(CouponControl2), new PropertyMetadata(null));

        public static readonly DependencyProperty CopyCouponCommandParameterProperty = DependencyProperty.Register(CopyCouponCommandParameterPropertyName, typeof(object), typeof(CouponControl2), new PropertyMetadata(null));

        public static readonly DependencyProperty GrabCouponCommandProperty = DependencyProperty.Register(GrabCouponCommandPropertyName, typeof(ICommand), typeof(CouponControl2), new PropertyMetadata(null));

        public static readonly DependencyProperty GrabCouponCommandParameterProperty = DependencyProperty.Register(GrabCouponCommandParameterPropertyName, typeof(object), typeof(CouponControl2), new PropertyMetadata(null));

        /// <summary>
        /// The change callback passed here fires only when the effective value actually changes;
        /// setting false on a fresh control raises nothing, because false is already the default.
        /// </summary>
        public static readonly DependencyProperty IsGiveawayProperty =
            DependencyProperty.Register("IsGiveaway", typeof(bool), typeof(CouponControl2), new PropertyMetadata(false, IsGiveawayChanged));

        public static readonly DependencyProperty IsGiveawayRequirementAchievedProperty = 
            DependencyProperty.Register("IsGiveawayRequirementAchieved", typeof(bool), typeof(CouponControl2), new PropertyMetadata(false, IsGiveawayRequirementAchievedChanged));

        /// <summary>
        /// Unlike the grab and copy pair, this command and its parameter are registered with
        /// literal names and carry change callbacks.
        /// </summary>
        public static readonly DependencyProperty ViewDashbaordCommandProperty =
            DependencyProperty.Register("ViewDashbaordCommand", typeof(ICommand), typeof(CouponControl2),
                new PropertyMetadata(null, ViewDashbaordCommandChanged));

        public static readonly DependencyProperty ViewDashbaordCommandParameterProperty =
            DependencyProperty.Register("ViewDashbaordCommandParameter", typeof(object), typeof(CouponControl2),
                new PropertyMetadata(null, ViewDashbaordCommandParameterChanged));

        public static readonly DependencyProperty HasPLAYeUnitsProperty =
            DependencyProperty.Register("HasPLAYeUnits", typeof(bool), typeof(CouponControl2),
                new PropertyMetadata(false, HasPLAYeUnitsChanged));

        /// <summary>
        /// The default 0 is an int literal to match typeof(int); a change from one count to another
        /// fires PLAYeRemainingUnitCountChanged with both values.
        /// </summary>
        public static readonly DependencyProperty PLAYeRemainingUnitCountProperty =
            DependencyProperty.Register("PLAYeRemainingUnitCount", typeof(int), typeof(CouponControl2),
                new PropertyMetadata(0, PLAYeRemainingUnitCountChanged));

        #endregion

        #region PropertyNames
        /// <summary>
        /// These constants feed the Register calls above, so each registered name matches its
        /// wrapper property. Renaming a wrapper without its constant would break bindings that
        /// address the property by name.
        /// </summary>
        public const string CouponEndTimePropertyName = "CouponEndTime";
        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        public const string HasGrabbedCouponPropertyName = "HasGrabbedCoupon";
        public const string RemainingCouponCountPropertyName = "RemainingCouponCount";
        public const string TotalCouponCountPropertyName = "TotalCouponCount";
        public const string CouponCodePropertyName = "CouponCode";
        public const string CouponSavePropertyName = "CouponSave";
        public const string IsShowCouponCountPropertyName = "IsShowCouponCount";
        public const string CopyCouponCommandPropertyName = "CopyCouponCommand";
        public const string CopyCouponCommandParameterPropertyName = "CopyCouponCommandParameter";
        public const string GrabCouponCommandPropertyName = "GrabCouponCommand";
        public const string GrabCouponCommandParameterPropertyName = "GrabCouponCommandParameter";
        #endregion

        /// <summary>
        /// Registration runs in the static initializers, so every dependency property already holds
        /// its metadata default before InitializeComponent loads the markup.
        /// </summary>
        public CouponControl2()
        {
            InitializeComponent();
        }

        #region Dependency property handlers and callbacks

        public bool IsGiveaway
        {
            get { return (bool)GetValue(IsGiveawayProperty); }
            set { SetValue(IsGiveawayProperty, value); }
        }

        /// <summary>
        /// Static because PropertyMetadata takes a static delegate. It unboxes the old and new
        /// values and forwards them, new value first, to the instance hook. The property is
        /// registered on this type, so obj is this control or a subclass.
        /// </summary>
        static void IsGiveawayChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnIsGiveawayChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Empty here, so a change to IsGiveaway has no code-side effect in this class; a subclass
        /// overrides it to react.
        /// </summary>
        protected virtual void OnIsGiveawayChanged(bool newValue, bool oldValue)
        {

        }

        public bool IsGiveawayRequirementAchieved
        {
            get { return (bool)GetValue(IsGiveawayRequirementAchievedProperty); }
            set { SetValue(IsGiveawayRequirementAchievedProperty, value); }
        }

        /// <summary>
        /// Same dispatch pattern as IsGiveawayChanged, for the requirement flag.
        /// </summary>
        static void IsGiveawayRequirementAchievedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnIsGiveawayRequirementAchievedChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Receives the new and old requirement flags; empty in this class.
        /// </summary>
        protected virtual void OnIsGiveawayRequirementAchievedChanged(bool newValue, bool oldValue)
        {

        }

        public ICommand ViewDashbaordCommand
        {
            get { return (ICommand)GetValue(ViewDashbaordCommandProperty); }
            set { SetValue(ViewDashbaordCommandProperty, value); }
        }

        /// <summary>
        /// Casts both values to ICommand, so either argument can be null when a command is bound or
        /// unbound.
        /// </summary>
        static void ViewDashbaordCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnViewDashbaordCommandChanged((ICommand)e.NewValue, (ICommand)e.OldValue);
        }

        /// <summary>
        /// Empty here; an override could subscribe to CanExecuteChanged on newValue and unsubscribe
        /// from oldValue.
        /// </summary>
        protected virtual void OnViewDashbaordCommandChanged(ICommand newValue, ICommand oldValue)
        {

        }

        public object ViewDashbaordCommandParameter
        {
            get { return (object)GetValue(ViewDashbaordCommandParameterProperty); }
            set { SetValue(ViewDashbaordCommandParameterProperty, value); }
        }

        /// <summary>
        /// Passes the boxed values straight through, since the property accepts any object.
        /// </summary>
        static void ViewDashbaordCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnViewDashbaordCommandParameterChanged(e.NewValue, e.OldValue);
        }

        protected virtual void OnViewDashbaordCommandParameterChanged(object newValue, object oldValue)
        {

        }

        public bool HasPLAYeUnits
        {
            get { return (bool)GetValue(HasPLAYeUnitsProperty); }
            set { SetValue(HasPLAYeUnitsProperty, value); }
        }

        /// <summary>
        /// Same dispatch pattern, for the unit flag.
        /// </summary>
        static void HasPLAYeUnitsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnHasPLAYeUnitsChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        protected virtual void OnHasPLAYeUnitsChanged(bool newValue, bool oldValue)
        {

        }

        public int PLAYeRemainingUnitCount
        {
            get { return (int)GetValue(PLAYeRemainingUnitCountProperty); }
            set { SetValue(PLAYeRemainingUnitCountProperty, value); }
        }

        /// <summary>
        /// Unboxes the counts as int, which matches the registered type and the 0 default.
        /// </summary>
        static void PLAYeRemainingUnitCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CouponControl2).OnPLAYeRemainingUnitCountChanged((int)e.NewValue, (int)e.OldValue);
        }

        protected virtual void OnPLAYeRemainingUnitCountChanged(int newValue, int oldValue)
        {

        }

        #endregion

        #region Properties
        /// <summary>
        /// Plain CLR wrappers over GetValue and SetValue. Bindings, styles and animations set the
        /// dependency property directly and skip these wrappers, so logic placed inside a setter
        /// would not run for bound values.
        /// </summary>
        public DateTime CouponEndTime
        {
            get
            {
                return (DateTime)GetValue(CouponEndTimeProperty);
            }
            set
            {
                SetValue(CouponEndTimeProperty, value);
            }
        }

        public double CouponCloseTime
        {
            get
            {
                return (double)GetValue(CouponCloseTimeProperty);
            }
            set
            {
                SetValue(CouponCloseTimeProperty, value);
            }
        }

        /// <summary>
        /// Returns DateTime.MaxValue until set, per the registered default.
        /// </summary>
        public DateTime CurrentServerTime
        {
            get
            {
                return (DateTime)GetValue(CurrentServerTimeProperty);
            }
            set
            {
                SetValue(CurrentServerTimeProperty, value);
            }
        }

        public bool HasGrabbedCoupon
        {
            get
            {
                return (bool)GetValue(HasGrabbedCouponProperty);
            }
            set
            {
                SetValue(HasGrabbedCouponProperty, value);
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

        public string CouponCode
        {
            get
            {
                return (string)GetValue(CouponCodeProperty);
            }
            set
            {
                SetValue(CouponCodeProperty, value);
            }
        }

        public double CouponSave
        {
            get
            {
                return (double)GetValue(CouponSaveProperty);
            }
            set
            {
                SetValue(CouponSaveProperty, value);
            }
        }

        /// <summary>
        /// Registered with a literal name and no change callback; its value only affects what the
        /// control displays.
        /// </summary>
        public bool IsBestDeal
        {
            get
            {
                return (bool)GetValue(IsBestDealProperty);
            }
            set
            {
                SetValue(IsBestDealProperty, value);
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

        public bool IsCouponSoldOut
        {
            get
            {
                return (bool)GetValue(IsCouponSoldOutProperty);
            }
            set
            {
                SetValue(IsCouponSoldOutProperty, value);
            }
        }

        public bool IsPromoExpired
        {
            get
            {
                return (bool)GetValue(IsPromoExpiredProperty);
            }
            set
            {
                SetValue(IsPromoExpiredProperty, value);
            }
        }

        public ICommand CopyCouponCommand
        {
            get
            {
                return (ICommand)GetValue(CopyCouponCommandProperty);
            }
            set
            {
                SetValue(CopyCouponCommandProperty, value);
            }
        }

        /// <summary>
        /// Left untyped as object so any value, including null, can be handed to Execute.
        /// </summary>
        public object CopyCouponCommandParameter
        {
            get
            {
                return GetValue(CopyCouponCommandParameterProperty);
            }
            set
            {
                SetValue(CopyCouponCommandParameterProperty, value);
            }
        }

        public ICommand GrabCouponCommand
        {
            get
            {
                return (ICommand)GetValue(GrabCouponCommandProperty);
            }
            set
            {
                SetValue(GrabCouponCommandProperty, value);
            }
        }

        public object GrabCouponCommandParameter
        {
            get
            {
                return GetValue(GrabCouponCommandParameterProperty);
            }
            set
            {
                SetValue(GrabCouponCommandParameterProperty, value);
            }
        }

        #endregion


        /// <summary>
        /// Reads the command once into a local so the null test and the call use the same instance.
        /// Execute is called without consulting CanExecute, and with no command bound the click
        /// does nothing.
        /// </summary>
        private void Grab_Click(object sender, RoutedEventArgs e)
        {
            var command = GrabCouponCommand;
            if (command != null)
            {
                command.Execute(GrabCouponCommandParameter);
            }
        }

        /// <summary>
        /// Same pattern as Grab_Click, with the copy command and its parameter; a null command
        /// makes the click a no-op.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var command = CopyCouponCommand;
            if (command != null)
            {
                command.Execute(CopyCouponCommandParameter);
            }
        }

        /// <summary>
        /// Reads command and parameter once and asks CanExecute with the same parameter that
        /// Execute then receives. A command that returns false is skipped with no feedback to the
        /// user.
        /// </summary>
        private void ViewDashboard_Click(object sender, RoutedEventArgs e)
        {
            var cmd = ViewDashbaordCommand;
            var param = ViewDashbaordCommandParameter;

            if (cmd != null && cmd.CanExecute(param))
                cmd.Execute(param);
        }
    }
}
