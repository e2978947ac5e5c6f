/*
 * Chooses a coupon data template for game items by the wrapped game's promotion type, looking the
 * template up by resource key from the container element.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
	public class AllPromotionDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement element = container as FrameworkElement;
			// Items that are not GameEx, or containers that are not FrameworkElements, get no
			// template.
			if (element != null && item != null && item is GameEx)
			{
				GameEx gameEx = item as GameEx;
				switch (gameEx.SourceGame.PromotionType)
				{
				case PromotionTypes.Coupon:
					// FindResource searches up the element tree and throws if the key is missing.
					return element.FindResource("NewCoupon") as DataTemplate;
				case PromotionTypes.OldCoupon:
					return element.FindResource("OldCoupon") as DataTemplate;
				default:
					return null;
				}
			}
			return null;
		}
	}
}
