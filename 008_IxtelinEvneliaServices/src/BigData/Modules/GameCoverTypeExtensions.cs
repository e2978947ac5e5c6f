using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal static class GameCoverTypeExtensions
    {
        public static GameCoverTypes ToGameCoverType(this Ixtelin.Evnelia.Model.Core.GameCoverType value)
        {
            switch(value)
            {
                case GameCoverType.Vertical:
                    return GameCoverTypes.Vertical;
                case GameCoverType.Horizontal:
                    return GameCoverTypes.Horizontal;
                case GameCoverType.Hero:
                    return GameCoverTypes.Hero;
                default:
                    return GameCoverTypes.Vertical;
            }
        }
    }
}
