/*
 * Subclasses the bundle item view model. Its constructor passes null to the base and then builds
 * one sample item with source and converted prices, a currency code, an 80 discount, a platform, a
 * type, an end time and four game names, which it assigns to Item.
 */
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.GameStore.Models;
using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.View.GameStore
{
    public class HumbleBundleItemBasicViewDesignData : HumbleBundleItemViewModel
    {
        /// <summary>
        /// Null goes to the base constructor, so all sample content comes from the Item assigned at
        /// the end.
        /// </summary>
        public HumbleBundleItemBasicViewDesignData()
            : base(null)
        {
            HumbleBundleItem item = new HumbleBundleItem()
            {
                CurrentPrice = 1,
                OriginalPrice = 3.99,
                SourceCurrency = "usd",
                SourceOriginalPrice = 4.99,
                SourceCurrentPrice = 2,
                Discount = 80,
                Platform = Ixtelin.GameStore.Models.GameDistributors.SteamProgram,
                ItemType = Ixtelin.GameStore.Models.HumbleBundleItemTypes.Bundle,
                PromotionEndTime = DateTime.Now.Add(TimeSpan.FromHours(5)),

                GameCovers = new List<HumbleBundleGameCover>(),
                GameNames = new List<HumbleBundleGameName>()
                    {
                        new HumbleBundleGameName() { GameID = 0, Name = "GRID 2 + GRID 2 Drift Pack"},
                        new HumbleBundleGameName() { GameID = 1, Name = "DiRT Showdown"},
                        new HumbleBundleGameName() { GameID = 0, Name = "Operation Flashpoint"},
                        new HumbleBundleGameName() { GameID = 2, Name = "Colin McRea Rally"}
                    },
            };

            this.Item = item;
        }
    }
}
