/*
 * Extends IDetectModule with calls for game library events: launches, favourites, initial
 * registration, manual addition and its failure, changes and deletion. Most events come in two
 * overloads, one taking a Game and one taking the game's fields as separate values. Of the
 * flattened overloads, only Init and Change take a GameGroups value; the favourite, manual-add and
 * delete overloads do not.
 */
using System;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.SSO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IGameDetectModule : IDetectModule
    {
        /// <summary>
        /// A launch carries both a start and an end time in UTC, plus the mechanism used to launch
        /// the game.
        /// </summary>
        void LaunchGame(string gameName, DateTime startUTCTime, DateTime endUTCTime, GameLaunchingMechanisms launchingMechanism);

        void AddToFavourite(Game game);
        void AddToFavourite(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        void RemoveFromFavourite(Game game);
        void RemoveFromFavourite(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        void Init(Game game);
        void Init(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        void AddManually(Game game);
        void AddManually(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        /// <summary>
        /// The failed manual addition has only a Game overload, with a description string added.
        /// </summary>
        void AddManuallyFailed(Game game, string description);

        void Change(Game game);
        void Change(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        /// <summary>
        /// Unlike the other Game overloads, Delete takes a separate GameCoverType argument
        /// alongside the Game.
        /// </summary>
        void Delete(Game game, GameCoverType coverType);
        void Delete(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType);

        /// <summary>
        /// This is the only async member besides the inherited serialization calls, and it takes no
        /// arguments.
        /// </summary>
        Task RefreshDistributionClientInstallationAsync();
    }
}
