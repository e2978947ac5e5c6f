/*
 * Subclasses the bundle detail view model and, in its constructor, assigns one fixed sample bundle
 * with a title, a long multi-paragraph description, ID 1 and a single item, so a view bound to it
 * has populated values.
 */
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Collections.Generic;
using Ixtelin.GameStore.Models;

namespace Ixtelin.Evnelia.View.GameStore
{
    public class HumbleBundleDetailViewDesignData : VMHumbleBundleDetail
    {
        public HumbleBundleDetailViewDesignData()
        {
            // The description breaks paragraphs with \r\n. The single item sets only ItemType to
            // Bundle, and none of its prices, names or covers are filled in here.
            this.HumbleBundle = new Ixtelin.GameStore.Models.HumbleBundle()
            {
                Title = "Humble Weekly Bundle",
                Description = "Pay what you want for GRID 2 + GRID 2 Drift Pack, DiRT Showdown, Overlord™, Operation Flashpoint Complete (Dragon Rising & Red River), Hospital Tycoon, and Colin McRae Rally.\r\nPay more than the average price to also receive GRID Autosport,GRID Autosport Road & Track Car Pack,Overlord II,Overlord Raising Hell(Expansion),GRID 2 Spa - Francorchamps Track Pack,and coupons for 25 % off Overlord: Fellowship of Evil and 25 % off DiRT Rally in the Humble Store Pay $15 or more for all of that plus the GRID Autosport Season Pass, DiRT 3 Complete Edition, and GRID 2: All In DLC Pack.\r\nChoose the price.Together, these games cost up to $251.",
                ID = 1,

                Items = new List<HumbleBundleItem>() 
                {
					new HumbleBundleItem() { ItemType = HumbleBundleItemTypes.Bundle }
				},
            };
        }
    }
}
