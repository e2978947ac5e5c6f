/*
 * Tracks one app-wide "navigated" element and mirrors it into an attached IsNavigated flag, so
 * styles can highlight whatever a keyboard, mouse or gamepad last moved to. Every route into the
 * state goes through Navigate, which optionally focuses the element and then hands it to the
 * private NavigatedElement setter. That setter moves the flag from the old element to the new one.
 * A ListBoxItem or ListBox is recorded as its parent ListBox, and Navigated_ListBox_Memento keeps
 * the item position so it can be restored later.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public static class NavigationProxy
	{
		/// <summary>
		/// IsNavigated Property
		/// </summary>
		public static readonly DependencyProperty IsNavigatedProperty = DependencyProperty.RegisterAttached("IsNavigated", typeof(Boolean), typeof(NavigationProxy));

		/// <summary>
		/// get IsNavigated Property
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static Boolean GetIsNavigated(DependencyObject element)
		{
			return (Boolean)element.GetValue(IsNavigatedProperty);
		}

		/// <summary>
		/// set IsNavigated Property
		/// </summary>
		/// <param name="element"></param>
		/// <param name="name"></param>
		public static void SetIsNavigated(DependencyObject element, Boolean name)
		{
			// Null is ignored because the setter passes the previous element unchecked: on the
			// first navigation it is null, and it is null too when the element is not a
			// DependencyObject.
			if (element != null)
			{
				element.SetValue(IsNavigatedProperty, name);
			}
		}

		/// <summary>
		/// Current Navigated Element
		/// </summary>
		private static IInputElement _navigatedElement = null;
		public static IInputElement NavigatedElement
		{
			get
			{
				return _navigatedElement;
			}

			private set
			{
				// Rejected values leave the old element in place, so once something is navigated
				// the state can never go back to null.
				if (!isValidDestination(value))
				{
					return;
				}
				if (_navigatedElement == value)
				{
					return;
				}
				//Update IsNavigated Property
				SetIsNavigated(_navigatedElement as DependencyObject, false);
				SetIsNavigated(value as DependencyObject, true);

				_navigatedElement = value;
			}
		}

		/// <summary>
		/// check IInputElement
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private static Boolean isValidDestination(IInputElement element)
		{
			// Null, elements VisualUtilities rejects, and whole windows can never become the
			// navigated element.
			if (element == null)
			{
				return false;
			}
			if (element is UIElement && !VisualUtilities.IsValidUIElement(element as UIElement))
			{
				return false;
			}
			if (element is Window)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// If the Element Can Navigate To it.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		internal static Boolean CanFocus(this IInputElement element)
		{
			//if within view port, .Focus() will move the focus behind the scene.( ex. It will ruin the observablecollection)
			return element.Focusable && element.IsEnabled;
		}

		/// <summary>
		/// Navigate to a new IInputElement
		/// </summary>
		/// <param name="that">IInputElement to navigate, can be null</param>
		/// <returns name="needFocus">call IInputElement.Focus( ) method if set, default is true</returns>
		public static void Navigate(this IInputElement that, Boolean needFocus = true)
		{
			if (that == null)
			{
				return;
			}

			try
			{
				// Focus is requested before the same-element check, so navigating to the current
				// element still refocuses it.
				if (needFocus)
				{
					that.Focus();
				}

				if (that == NavigatedElement)
				{
					return;
				}
				// This is an exact type match, so a subclass of ListBoxItem skips this branch and
				// is recorded as itself. For a real ListBoxItem the memento is updated and the
				// parent ListBox becomes the navigated element, not the item.
				if (that.GetType() == typeof(ListBoxItem))
				{
					Navigated_ListBox_Memento.UpdateMemento(that as ListBoxItem);
					NavigatedElement = Navigated_ListBox_Memento.Memento.Me;
					return;
				}
				if (that.GetType() == typeof(ListBox))
				{
					// Focus goes to the remembered item container (or the one at the saved index),
					// while the ListBox itself is recorded below.
					var listBoxItem = (that as ListBox).RelocateContainer();
					if (listBoxItem != null)
					{
						listBoxItem.Focus();
					}
				}

				NavigatedElement = that;
			}
			catch
			{

			}
		}

	}
}
