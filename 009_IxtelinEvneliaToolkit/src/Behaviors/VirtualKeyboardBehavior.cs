/*
 * Shows or hides the touch keyboard as keyboard focus moves on touch-capable systems. Attaching
 * registers a class handler for GotKeyboardFocus on Window, so focus changes in every window of
 * the application are seen, not just those in the attached element. On each focus change the
 * handler reads UserConfig. If automatic showing is on, focusing an editable TextBox or any
 * PasswordBox starts TabTip.exe from a fixed path, and focusing anything else kills a running
 * TabTip process. Any exception from starting or killing is discarded.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.System;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public class VirtualKeyboardBehavior : Behavior<FrameworkElement>
    {
        private static bool focusHandlerRegistered;

        static VirtualKeyboardBehavior()
        { }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Touch support is checked once, at attach time; without it no handler is registered.
            if (SystemInfo.IsSupportTouch && !focusHandlerRegistered)
            {
                var focusHandler = new KeyboardFocusChangedEventHandler((ks, ke) =>
                {
                    // The config is read on every focus change, so toggling
                    // AutoShowVirtualKeyboard takes effect without reattaching.
                    var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                    if (userConfig == null)
                        return;

                    if (!userConfig.AutoShowVirtualKeyboard)
                        return;
                    var currentFocusControl = ke.NewFocus;


                    var textBoxFocused = currentFocusControl is TextBox && !(currentFocusControl as TextBox).IsReadOnly;
                    var passwordFocused = currentFocusControl is PasswordBox;

                    var needTurnOn = textBoxFocused || passwordFocused;

                    try
                    {
                        if (needTurnOn)
                        {
                            // Dispose releases only this Process object; the started keyboard
                            // keeps running.
                            Process.Start(@"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe").Dispose();
                        }
                        else
                        {
                            // Only the first TabTip process found is killed.
                            var proc = Process.GetProcessesByName("TabTip").FirstOrDefault();
                            if (proc != null)
                            {
                                proc.Kill();
                                proc.Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    { }
                });

                // A class handler stays registered for the rest of the process, and passing true
                // lets it see focus events that other handlers already marked handled.
                EventManager.RegisterClassHandler(typeof(Window), UIElement.GotKeyboardFocusEvent, focusHandler, true);
                focusHandlerRegistered = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        /// <summary>
        /// Applies the same show-or-hide rule as the class handler but uses e.OriginalSource,
        /// checks touch support on every call, and also requires the TextBox or PasswordBox to be
        /// enabled.
        /// </summary>
        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                if (!SystemInfo.IsSupportTouch || userConfig == null || !userConfig.AutoShowVirtualKeyboard)
                    return;

                // txtReadOnly is true for a TextBox that is both editable and enabled.
                var txtReadOnly = e.OriginalSource is TextBox && !(e.OriginalSource as TextBox).IsReadOnly
                    && (e.OriginalSource as TextBox).IsEnabled;
                var passwordReadOnly = e.OriginalSource is PasswordBox && (e.OriginalSource as PasswordBox).IsEnabled;

                var isShow = txtReadOnly || passwordReadOnly;
                if (isShow)
                {
                    Process.Start(@"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe").Dispose();
                }
                else
                {
                    var proc = Process.GetProcessesByName("TabTip").FirstOrDefault();
                    if (proc != null)
                    {
                        proc.Kill();
                        proc.Dispose();
                    }
                }
            }
            catch
            { /*just swallow the exception*/ }
        }
    }
}
