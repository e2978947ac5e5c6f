/*
 * Converts the core GameCoverType into the GameCoverTypes value stored on game records.
 */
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
                case GameCoverType.DefaultCover:
                    return GameCoverTypes.DefaultCover;
                case GameCoverType.CustomCover:
                    return GameCoverTypes.CustomCover;
                case GameCoverType.Icon:
                    return GameCoverTypes.Icon;
                // A value outside the three named cases is reported as DefaultCover, the same as
                // an explicit default cover, so the two can't be told apart in the output.
                default:
                    return GameCoverTypes.DefaultCover;
            }
        }
    }
}
