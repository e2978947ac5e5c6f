/*
 * Moves focus into the attached element when it loads and hands focus back when it unloads. On
 * Loaded it first records the element that NavigationProxy reports as currently navigated. It then
 * navigates to FirstFocusedElement if one is set, or otherwise to the attached element if it is
 * focusable. On Unloaded it navigates back to the recorded element, unless IsRestoreFocusing is
 * false. The recorded element is the only state, and each Loaded overwrites it.
 */
using Ixtelin.Evnelia.Services.WindowsSystem;
using System.Windows;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    /// <summary>
    /// Add this behavior then can remember where this control focused,
    /// and restore it when in unloaded.
    /// Normally used when you have a focusable window.
    /// Usually used as below:
    ///
    /// <UserControl
    ///     x:Class="Redstone.Views.ManageLiveStreamView"
    ///     Focusable="True">
    ///     <b:Interaction.Behaviors>
    ///         <toolkit:FocusMementoBehavior />
    ///     </b:Interaction.Behaviors>
    /// </UserControl>
    ///
    /// </summary>
    public class FocusMementoBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty FirstFocusedElementProperty =
            DependencyProperty.Register(
                nameof(FirstFocusedElement),
                typeof(UIElement),
                typeof(FocusMementoBehavior)
                );

        public UIElement FirstFocusedElement
        {
            get { return (UIElement)GetValue(FirstFocusedElementProperty); }
            set { SetValue(FirstFocusedElementProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so focus is handed back on unload unless markup turns it off.
        /// </summary>
        public static readonly DependencyProperty IsRestoreFocusingProperty =
            DependencyProperty.Register(
                nameof(IsRestoreFocusing),
                typeof(bool),
                typeof(FocusMementoBehavior),
                new PropertyMetadata(true));

        public bool IsRestoreFocusing
        {
            get
            {
                return (bool)GetValue(IsRestoreFocusingProperty);
            }
            set
            {
                SetValue(IsRestoreFocusingProperty, value);
            }
        }

        #region INTERNAL FIELDS

        /// <summary>
        /// Holds the element that was navigated before this control loaded; while it is null,
        /// unloading moves focus nowhere.
        /// </summary>
        private IInputElement _outsideFocusedElement;

        #endregion INTERNAL FIELDS

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += (s, e) =>
            {
                CreateMemeto();
            };

            AssociatedObject.Unloaded += (s, e) =>
            {
                if (IsRestoreFocusing)
                {
                    RestoreMemeto();
                }
            };
        }

        private void RestoreMemeto()
        {
            if (_outsideFocusedElement != null)
            {
                _outsideFocusedElement.Navigate();
            }
        }

        private void CreateMemeto()
        {
            // This must be captured before any Navigate call below, or it would record this
            // control's own target instead of the outside element.
            _outsideFocusedElement = NavigationProxy.NavigatedElement;

            if (FirstFocusedElement != null)
            {
                FirstFocusedElement.Navigate();
                // Returning here keeps the attached element from taking focus away from
                // FirstFocusedElement.
                return;
            }

            if (AssociatedObject.Focusable)
            {
                AssociatedObject.Navigate();
            }
        }
    }
}
