/*
 * Bridges PasswordBox.Password, which is not a dependency property, to a bindable Password
 * attached property, and keeps a ShowWatermark flag for an empty box. Changes to the attached
 * property are pushed into the box. The box's PasswordChanged handler pushes typed text back, and
 * the static _updating flag stops that echo from being written into the box again. Each Password
 * change recomputes ShowWatermark.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Toolkit.Attaches
{
    public sealed class PasswordBoxHelper
    {
        #region Private Filed

        /// <summary>
        /// Static, so shared by every PasswordBox; it is true only while password_PasswordChanged
        /// copies the box text into the attached property.
        /// </summary>
        private static bool _updating = false;

        #endregion Private Filed

        #region Watermark AttachedProperty

        /// <summary>
        /// Has no change callback; the helper only stores the value.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(PasswordBoxHelper), new UIPropertyMetadata((PropertyChangedCallback)null));

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static string GetWatermark(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

        #endregion Watermark AttachedProperty

        #region Show_Hide Watermark

        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.RegisterAttached("ShowWatermark", typeof(bool), typeof(PasswordBoxHelper), new UIPropertyMetadata(true));

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static bool GetShowWatermark(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowWatermarkProperty);
        }

        public static void SetShowWatermark(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowWatermarkProperty, value);
        }

        #endregion Show_Hide Watermark

        #region Password AttachedProperty

        public static readonly DependencyProperty PasswordProperty =
             DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordChanged));

        /// <summary>
        /// The handler is detached while the box is written, so setting Password does not re-enter
        /// password_PasswordChanged, and is then reattached. Because it is attached only here, the
        /// box feeds changes back only after Password has first changed value.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox pwdBox = d as PasswordBox;
            if (pwdBox != null)
            {
                pwdBox.PasswordChanged -= password_PasswordChanged;
            }
            if (e.NewValue != null)
            {
                // Skipped when the change came from the box itself: typing "ab" sets the property
                // to "ab", and that value is not assigned back into the box.
                if (!_updating)
                {
                    pwdBox.Password = e.NewValue.ToString();
                }
            }
            else
            {
                // A null value clears the box.
                pwdBox.Password = string.Empty;
            }
            pwdBox.PasswordChanged += new RoutedEventHandler(password_PasswordChanged);
            CheckShowWatermark(pwdBox);
        }

        private static void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwdBox = sender as PasswordBox;
            // The flag brackets SetPassword, so the OnPasswordChanged that follows leaves the box
            // text alone but still refreshes ShowWatermark.
            _updating = true;
            SetPassword(pwdBox, pwdBox.Password);
            _updating = false;
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static void CheckShowWatermark(PasswordBox pwdBox)
        {
            // Stored as a local value on the box: true for an empty password, false otherwise.
            pwdBox.SetValue(ShowWatermarkProperty, string.IsNullOrEmpty(pwdBox.Password));
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwdBox = sender as PasswordBox;
            CheckShowWatermark(pwdBox);
            SetPassword(pwdBox, pwdBox.Password);
        }

        #endregion Password AttachedProperty
    }
}
