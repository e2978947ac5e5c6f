/*
 * Runs its actions each time the attached element becomes visible, passing the change arguments as
 * the parameter. Transitions to hidden are ignored.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class IsVisibleTrigger : TriggerBase<UIElement>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
		}

		protected override void OnDetaching()
		{
			this.AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
			base.OnDetaching();
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.AssociatedObject.IsVisible)
			{
				this.InvokeActions(e);
			}
		}
	}
}
