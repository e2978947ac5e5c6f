/*
 * Shows the logo of the store that sells a game, and acts as a clickable control that runs a bound
 * command. Setting Platform drives two read-only properties that a template can bind to directly.
 * A defined GameDistributors value is turned into a logo Uri through one shared converter and
 * makes PlatformVisibility Visible. Any other value clears the Uri and collapses the logo. A left
 * press captures the mouse, and the matching release runs Command with CommandParamter, so a press
 * must begin on this control to fire it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Ixtelin.GameStore.Models;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixtelin.Evnelia.Toolkit.Converters;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Windows.Resources;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    //
    // 摘要:
    //     为游戏提供拥有标记
    public class GameOwnedMark : Control
    {
        static GameOwnedMark()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GameOwnedMark), new FrameworkPropertyMetadata(typeof(GameOwnedMark)));
            // One converter instance is shared by every GameOwnedMark, and it is created before
            // any instance exists, so OnPlatformChanged can use it from the first change.
            _iconConverter = new GameDistributorsToLogoUrlConverter1();
        }

        private static GameDistributorsToLogoUrlConverter1 _iconConverter;

        /// <summary>
        /// Typed as object so a binding can pass any value. The default -1 is not a
        /// GameDistributors, and WPF raises no change callback for a default value, so the derived
        /// properties keep their own defaults until Platform is first set.
        /// </summary>
        public static readonly DependencyProperty PlatformProperty = DependencyProperty.Register("Platform", typeof(object), typeof(GameOwnedMark), new PropertyMetadata(-1, PlatformChanged));

        public object Platform
        {
            get { return (object)GetValue(PlatformProperty); }
            set { SetValue(PlatformProperty, value); }
        }

        private static void PlatformChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMark)obj).OnPlatformChanged(e.NewValue, e.OldValue);
        }

        protected virtual void OnPlatformChanged(object newValue, object oldValue)
        {
            // Both checks are needed: the type test rejects other types such as an int, and
            // Enum.IsDefined rejects a GameDistributors cast from a number that names no member,
            // which would otherwise reach the converter.
            if (newValue is GameDistributors && Enum.IsDefined(typeof(GameDistributors), newValue))
            {
                // Only the value is passed; target type, parameter and culture are null, and the
                // result is cast straight to Uri.
                PlatformIconUri = (Uri)_iconConverter.Convert(newValue, null, null, null);
                this.PlatformVisibility = Visibility.Visible;
            }
            else
            {
                PlatformIconUri = null;
                this.PlatformVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Callers can read it but only this class and derived classes can set it through the
        /// protected key, which keeps it in step with Platform.
        /// </summary>
        protected static readonly DependencyPropertyKey PlatformIconUriPropertyKey = DependencyProperty.RegisterReadOnly(
            "PlatformIconUri",
            typeof(Uri),
            typeof(GameOwnedMark),
            new PropertyMetadata(PlatformIconUriChanged));

        public static readonly DependencyProperty PlatformIconUriProperty =
            PlatformIconUriPropertyKey.DependencyProperty;

        public Uri PlatformIconUri
        {
            get { return (Uri)GetValue(PlatformIconUriProperty); }
            protected set { SetValue(PlatformIconUriPropertyKey, value); }
        }

        private static void PlatformIconUriChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMark)obj).OnPlatformIconUriChanged((Uri)e.NewValue, (Uri)e.OldValue);
        }

        protected virtual void OnPlatformIconUriChanged(Uri newValue, Uri oldValue)
        {

        }

        /// <summary>
        /// Defaults to Visible, so until Platform is set, the logo area is shown with a null
        /// PlatformIconUri.
        /// </summary>
        protected static readonly DependencyPropertyKey PlatformVisibilityPropertyKey = DependencyProperty.RegisterReadOnly(
            "PlatformVisibility",
            typeof(Visibility),
            typeof(GameOwnedMark),
            new PropertyMetadata(Visibility.Visible, PlatformVisibilityChanged));

        public static readonly DependencyProperty PlatformVisibilityProperty =
            PlatformVisibilityPropertyKey.DependencyProperty;

        public Visibility PlatformVisibility
        {
            get { return (Visibility)GetValue(PlatformVisibilityProperty); }
            protected set { SetValue(PlatformVisibilityPropertyKey, value); }
        }

        private static void PlatformVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMark)obj).OnPlatformVisibilityChanged((Visibility)e.NewValue, (Visibility)e.OldValue);
        }

        protected virtual void OnPlatformVisibilityChanged(Visibility newValue, Visibility oldValue)
        {

        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(GameOwnedMark), new PropertyMetadata(null, CommandChanged));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void CommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMark)obj).OnCommandChanged((ICommand)e.NewValue, (ICommand)e.OldValue);
        }

        protected virtual void OnCommandChanged(ICommand newValue, ICommand oldValue)
        {

        }

        public static readonly DependencyProperty CommandParamterProperty = DependencyProperty.Register("CommandParamter", typeof(object), typeof(GameOwnedMark), new PropertyMetadata(null, CommandParamterChanged));

        public object CommandParamter
        {
            get { return (object)GetValue(CommandParamterProperty); }
            set { SetValue(CommandParamterProperty, value); }
        }

        private static void CommandParamterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMark)obj).OnCommandParamterChanged(e.NewValue, e.OldValue);
        }

        protected virtual void OnCommandParamterChanged(object newValue, object oldValue)
        {

        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Capturing sends the matching button-up to this control even if the pointer has left
            // it, and marks that the press began here.
            this.CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // IsMouseCaptured is true only after a press on this control, so a release that
            // follows a press elsewhere does nothing. Because capture holds, a release outside the
            // control still runs the command.
            if (IsMouseCaptured)
            {
                // Capture is released before the command runs, so the mouse is no longer held by
                // this control while the command executes.
                this.ReleaseMouseCapture();

                ICommand cmd = Command;
                Object parameter = CommandParamter;

                // A null Command, or one whose CanExecute returns false for the parameter, makes
                // the click do nothing.
                if (cmd != null && cmd.CanExecute(parameter))
                {
                    cmd.Execute(parameter);
                }
            }
        }
    }
}
