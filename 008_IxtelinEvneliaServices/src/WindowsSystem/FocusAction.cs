/*
 * When the trigger fires, focuses and records as navigated either the Target element or, if none
 * is bound, the element the action is attached to.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class FocusAction : TriggerAction<UIElement>
	{
		public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target",typeof(UIElement),typeof(FocusAction));

		public UIElement Target
		{
			get
			{
				return (UIElement)GetValue(TargetProperty);
			}
			set
			{
				SetValue(TargetProperty, value);
			}
		}

		protected override void Invoke(Object parameter)
		{
			if (Target != null)
			{
				Target.Navigate(true);
				return;
			}
			(this.AssociatedObject).Navigate(true);
		}
	}
}
