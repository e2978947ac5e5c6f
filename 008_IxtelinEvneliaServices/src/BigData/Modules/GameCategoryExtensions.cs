using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal static class GameCategoryExtensions
    {
        public static GameDistributionPlatforms ToGameDistributionPlatforms(this GameCategory category)
        {
            switch (category)
            {
                case GameCategory.Custom:
                    return GameDistributionPlatforms.Other;
                case GameCategory.Steam:
                    return GameDistributionPlatforms.Steam;
                case GameCategory.Origin:
                    return GameDistributionPlatforms.Origin;
                case GameCategory.GameStore:
                    return GameDistributionPlatforms.GameStore;
                case GameCategory.Epic:
                    return GameDistributionPlatforms.Epic;
                default:
                    return GameDistributionPlatforms.Other;
            }
        }
    }
}
