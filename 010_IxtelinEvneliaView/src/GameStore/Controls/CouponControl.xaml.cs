/*
 * Exposes a coupon's end time, server time, counts, code, savings and two command hooks as
 * dependency properties that a host view can bind, and turns mouse presses on two regions into
 * command calls. The grab and copy handlers read the bound command and its parameter at the moment
 * of the press and execute it. The copy handler lets presses that start in a TextBox pass through
 * untouched. The control keeps no state of its own beyond these property values.
 */
namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Ixtelin.Evnelia.Model;
    using Ixtelin.Evnelia.Services;

    /// <summary>
    /// Interaction logic for CouponControl.xaml
    /// </summary>
    public partial class CouponControl : UserControl
    {
        /// <summary>
        /// Each constant is the registration name of the matching dependency property below, and it
        /// must equal the CLR wrapper's name, because XAML and bindings look the property up by
        /// this string.
        /// </summary>
        public const string CouponEndTimePropertyName = "CouponEndTime";
        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        public const string HasGrabbedCouponPropertyName = "HasGrabbedCoupon";
        public const string RemainingCouponCountPropertyName = "RemainingCouponCount";
        public const string TotalCouponCountPropertyName = "TotalCouponCount";
        public const string CouponCodePropertyName = "CouponCode";
        public const string CouponSavePropertyName = "CouponSave";
        public const string IsShowCouponCountPropertyName = "IsShowCouponCount";
        public const string GrabCouponCommandPropertyName = "GrabCouponCommand";
        public const string GrabCouponCommandParameterPropertyName = "GrabCouponCommandParameter";
        public const string CopyCouponCommandPropertyName = "CopyCouponCommand";
        public const string CopyCouponCommandParameterPropertyName = "CopyCouponCommandParameter";

        /// <summary>
        /// Both DateTime properties are registered with metadata that has no default, so WPF
        /// supplies default(DateTime), which is DateTime.MinValue, until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty CouponEndTimeProperty = DependencyProperty.Register(CouponEndTimePropertyName, typeof(DateTime), typeof(CouponControl), new PropertyMetadata());
        public static readonly DependencyProperty CurrentServerTimeProperty = DependencyProperty.Register(CurrentServerTimePropertyName, typeof(DateTime), typeof(CouponControl), new PropertyMetadata());
        /// <summary>
        /// Defaults: not grabbed, zero remaining and total, no code and zero savings; the count is
        /// shown unless IsShowCouponCount is set to false.
        /// </summary>
        public static readonly DependencyProperty HasGrabbedCouponProperty = DependencyProperty.Register(HasGrabbedCouponPropertyName, typeof(bool), typeof(CouponControl), new PropertyMetadata(false));
        public static readonly DependencyProperty RemainingCouponCountProperty = DependencyProperty.Register(RemainingCouponCountPropertyName, typeof(int), typeof(CouponControl), new PropertyMetadata(0));
        public static readonly DependencyProperty TotalCouponCountProperty = DependencyProperty.Register(TotalCouponCountPropertyName, typeof(int), typeof(CouponControl), new PropertyMetadata(0));
        public static readonly DependencyProperty CouponCodeProperty = DependencyProperty.Register(CouponCodePropertyName, typeof(string), typeof(CouponControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CouponSaveProperty = DependencyProperty.Register(CouponSavePropertyName, typeof(double), typeof(CouponControl), new PropertyMetadata(0d));
        public static readonly DependencyProperty IsShowCouponCountProperty = DependencyProperty.Register(IsShowCouponCountPropertyName, typeof(bool), typeof(CouponControl), new PropertyMetadata(true));
        /// <summary>
        /// The command and parameter pairs default to null, and with a null command the mouse
        /// handlers below only mark the press handled.
        /// </summary>
        public static readonly DependencyProperty GrabCouponCommandProperty = DependencyProperty.Register(GrabCouponCommandPropertyName, typeof(ICommand), typeof(CouponControl), new PropertyMetadata(null));
        public static readonly DependencyProperty GrabCouponCommandParameterProperty = DependencyProperty.Register(GrabCouponCommandParameterPropertyName, typeof(object), typeof(CouponControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CopyCouponCommandProperty = DependencyProperty.Register(CopyCouponCommandPropertyName, typeof(ICommand), typeof(CouponControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CopyCouponCommandParameterProperty = DependencyProperty.Register(CopyCouponCommandParameterPropertyName, typeof(object), typeof(CouponControl), new PropertyMetadata(null));

        /// <summary>
        /// InitializeComponent builds the element tree from the XAML markup and connects its named
        /// elements and handlers.
        /// </summary>
        public CouponControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. WPF bindings and XAML setters call
        /// SetValue directly and skip these wrappers, so logic added here would not run for bound
        /// values.
        /// </summary>
        public DateTime CouponEndTime
        {
            get
            {
                return (DateTime)this.GetValue(CouponEndTimeProperty);
            }
            set
            {
                this.SetValue(CouponEndTimeProperty, value);
            }
        }

        public DateTime CurrentServerTime
        {
            get
            {
                return (DateTime)this.GetValue(CurrentServerTimeProperty);
            }
            set
            {
                this.SetValue(CurrentServerTimeProperty, value);
            }
        }

        public bool HasGrabbedCoupon
        {
            get
            {
                return (bool)this.GetValue(HasGrabbedCouponProperty);
            }
            set
            {
                this.SetValue(HasGrabbedCouponProperty, value);
            }
        }

        public int RemainingCouponCount
        {
            get
            {
                return (int)this.GetValue(RemainingCouponCountProperty);
            }
            set
            {
                this.SetValue(RemainingCouponCountProperty, value);
            }
        }

        public int TotalCouponCount
        {
            get
            {
                return (int)this.GetValue(TotalCouponCountProperty);
            }
            set
            {
                this.SetValue(TotalCouponCountProperty, value);
            }
        }

        public string CouponCode
        {
            get
            {
                return (string)this.GetValue(CouponCodeProperty);
            }
            set
            {
                this.SetValue(CouponCodeProperty, value);
            }
        }

        public double CouponSave
        {
            get
            {
                return (double)this.GetValue(CouponSaveProperty);
            }
            set
            {
                this.SetValue(CouponSaveProperty, value);
            }
        }

        public bool IsShowCouponCount
        {
            get
            {
                return (bool)this.GetValue(IsShowCouponCountProperty);
            }
            set
            {
                this.SetValue(IsShowCouponCountProperty, value);
            }
        }

        public ICommand GrabCouponCommand
        {
            get
            {
                return (ICommand)this.GetValue(GrabCouponCommandProperty);
            }
            set
            {
                this.SetValue(GrabCouponCommandProperty, value);
            }
        }

        /// <summary>
        /// The parameters are typed object and returned without a cast, so any value, null
        /// included, reaches the command unchanged.
        /// </summary>
        public object GrabCouponCommandParameter
        {
            get
            {
                return this.GetValue(GrabCouponCommandParameterProperty);
            }
            set
            {
                this.SetValue(GrabCouponCommandParameterProperty, value);
            }
        }

        public ICommand CopyCouponCommand
        {
            get
            {
                return (ICommand)this.GetValue(CopyCouponCommandProperty);
            }
            set
            {
                this.SetValue(CopyCouponCommandProperty, value);
            }
        }

        public object CopyCouponCommandParameter
        {
            get
            {
                return this.GetValue(CopyCouponCommandParameterProperty);
            }
            set
            {
                this.SetValue(CopyCouponCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// This runs in the tunneling preview phase, before child elements see the press. The grab
        /// command is executed only when one is bound, but the event is marked handled in every
        /// case, so ordinary MouseDown handlers inside or under the container do not receive it.
        /// </summary>
        private void grabContainer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.GrabCouponCommand != null)
            {
                GrabCouponCommand.Execute(this.GrabCouponCommandParameter);
            }

            e.Handled = true;
        }

        private void copyContainer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press that starts in a TextBox returns before Handled is set, so the box keeps its
            // normal caret and selection behaviour and no copy is run.
            if (e.Source is TextBox)
            {
                return;
            }

            // Any other press runs the copy command if one is bound and is then marked handled,
            // the same way the grab handler does.
            if (this.CopyCouponCommand != null)
            {
                CopyCouponCommand.Execute(this.CopyCouponCommandParameter);
            }

            e.Handled = true;
        }
    }
}
