/*
 * Translates the core GameCategory enum into the GameDistributionPlatforms value that game records
 * carry; GameDetectModule uses it when turning a Game into a GameInformation record.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal static class GameCategoryExtensions
    {
        /// <summary>
        /// Six categories map one to one by name, and any other value falls to Unkown instead of
        /// throwing, so an unmatched category still produces a record.
        /// </summary>
        public static GameDistributionPlatforms ToGameDistributionPlatforms(this GameCategory category)
        {
            switch (category)
            {
                case GameCategory.Direct:
                    return GameDistributionPlatforms.Direct;
                case GameCategory.Steam:
                    return GameDistributionPlatforms.Steam;
                case GameCategory.Origin:
                    return GameDistributionPlatforms.Origin;
                case GameCategory.GameFly:
                    return GameDistributionPlatforms.GameFly;
                case GameCategory.BattleNet:
                    return GameDistributionPlatforms.BattleNet;
                case GameCategory.Uplay:
                    return GameDistributionPlatforms.Uplay;
                default:
                    return GameDistributionPlatforms.Unkown;
            }
        }
    }
}
