/*
 * Collects game events (launches, favourite, manual-add, change, delete and init actions, and the
 * install state of distribution clients) as records in three in-memory lists, and writes them out
 * as Avro files. Each record method builds one record, replacing null name and path strings with
 * empty ones, then appends it under _syncRoot so calls from several threads can interleave. The
 * Game-based overloads read the game's fields, convert its enums through the extension classes,
 * and forward to the string-based overloads. SerializeAvroDataToFileAync copies the lists under
 * the same lock and hands each non-empty copy to dcsService, which writes it to its own file in
 * Directory.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
	internal class GameDetectModule : BaseDetectModule, IGameDetectModule, IDetectModule
	{
		private const string LanchGameAvroFileName = "LanchGame.avro";

		private const string GameInformationAvroFileName = "GameInformation.avro";

		private const string GameDistributionClientInstallationFileName = "GameDistributionClientInstallation.avro";

		/// <summary>
		/// Guards all three lists; every add and the snapshot in SerializeAvroDataToFileAync take
		/// it, so a snapshot never sees a list partway through an append.
		/// </summary>
		private readonly object _syncRoot = new object();

		/// <summary>
		/// Launch records in the order LaunchGame was called; nothing in this class removes
		/// entries.
		/// </summary>
		private IList<LaunchGame> _lanchGames = new List<LaunchGame>();

		/// <summary>
		/// Shared by the favourite, manual-add, change, delete and init actions; ActionType on each
		/// record tells them apart.
		/// </summary>
		private IList<GameInformation> _gameInfos = new List<GameInformation>();

		/// <summary>
		/// Receives five entries on each RefreshDistributionClientInstallationAsync call, one per
		/// client.
		/// </summary>
		private IList<GameDistributionClientInstallation> _distributionClientInstallations = new List<GameDistributionClientInstallation>();

		/// <summary>
		/// Writes the three record kinds to separate files under Directory and returns a task that
		/// completes when every write it started has completed.
		/// </summary>
		public override Task SerializeAvroDataToFileAync()
		{
			string path = Path.Combine(Directory, "LanchGame.avro");
			string path2 = Path.Combine(Directory, "GameInformation.avro");
			string path3 = Path.Combine(Directory, "GameDistributionClientInstallation.avro");
			LaunchGame[] array;
			GameInformation[] array2;
			GameDistributionClientInstallation[] array3;
			// Copying into arrays while locked gives the writers a fixed snapshot. The slow file
			// writes then run after the lock is released, so record methods on other threads are
			// not held up.
			lock (_syncRoot)
			{
				array = new LaunchGame[_lanchGames.Count];
				array2 = new GameInformation[_gameInfos.Count];
				array3 = new GameDistributionClientInstallation[_distributionClientInstallations.Count];
				_lanchGames.CopyTo(array, 0);
				_gameInfos.CopyTo(array2, 0);
				_distributionClientInstallations.CopyTo(array3, 0);
			}
			// Only non-empty snapshots start a write, so an empty list leaves its file untouched;
			// with 3 launch records, 0 info records and 5 installations, two writes start.
			IList<Task> list = new List<Task>();
			if (array.Length > 0)
			{
				// All writes are started before any is awaited, and the Task.WhenAll result faults
				// if any one of them fails.
				list.Add(dcsService.SerializeAvroDataToFileAync(array, DCSService.Metas, path));
			}
			if (array2.Length > 0)
			{
				list.Add(dcsService.SerializeAvroDataToFileAync(array2, DCSService.Metas, path2));
			}
			if (array3.Length > 0)
			{
				list.Add(dcsService.SerializeAvroDataToFileAync(array3, DCSService.Metas, path3));
			}
			// With nothing to write, an already completed task is returned so callers can await
			// either way. Because the lists are not cleared here, each call writes every record
			// gathered so far.
			return (list.Count <= 0) ? Task.FromResult<object>(null) : Task.WhenAll(list);
		}

		/// <summary>
		/// Records one game session. Both times pass through DCSFormater.FormatDate, so the record
		/// stores formatted values rather than DateTime, and a null name becomes an empty string.
		/// </summary>
		public void LaunchGame(string gameName, DateTime startUTCTime, DateTime endUTCTime, GameLaunchingMechanisms launchingMechanism)
		{
			LaunchGame launchGame = new LaunchGame();
			launchGame.GameName = ((gameName == null) ? string.Empty : gameName);
			launchGame.StartTime = DCSFormater.FormatDate(startUTCTime);
			launchGame.EndTime = DCSFormater.FormatDate(endUTCTime);
			launchGame.Mechanism = launchingMechanism;
			LaunchGame item = launchGame;
			lock (_syncRoot)
			{
				_lanchGames.Add(item);
			}
		}

		/// <summary>
		/// Every Game overload passes OriginName as the game name and Name as the nickname, as
		/// AddManuallyFailed does too.
		/// </summary>
		public void AddToFavourite(Game game)
		{
			AddToFavourite(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Category.ToGameDistributionPlatforms(), game.CoverType.ToGameCoverType());
		}

		/// <summary>
		/// Group is fixed to Favorite whatever the game's current group is, and the record is
		/// appended under the lock like every other action.
		/// </summary>
		public void AddToFavourite(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = GameGroups.Favorite;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.AddToFavorite;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		public void RemoveFromFavourite(Game game)
		{
			RemoveFromFavourite(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Category.ToGameDistributionPlatforms(), game.CoverType.ToGameCoverType());
		}

		/// <summary>
		/// The record puts the game back in the Normal group. It is added as a new entry, so any
		/// earlier AddToFavorite record stays in the list.
		/// </summary>
		public void RemoveFromFavourite(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = GameGroups.Normal;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.RemoveFromFavorite;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		/// <summary>
		/// Unlike the favourite overloads, Init and Change carry the game's own group through
		/// ToGameGroups instead of a fixed one.
		/// </summary>
		public void Init(Game game)
		{
			Init(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Group.ToGameGroups(), game.Category.ToGameDistributionPlatforms(), game.CoverType.ToGameCoverType());
		}

		/// <summary>
		/// Writes an Init action with the caller's group, platform and cover type unchanged; only
		/// null strings are replaced.
		/// </summary>
		public void Init(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = group;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.Init;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		/// <summary>
		/// Builds its record directly instead of forwarding, and stores description exactly as
		/// passed, whereas every other action writes an empty Description.
		/// </summary>
		public void AddManuallyFailed(Game game, string description)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((game.OriginName == null) ? string.Empty : game.OriginName);
			gameInformation.Nickname = ((game.Name == null) ? string.Empty : game.Name);
			gameInformation.LaunchExePath = ((game.LaunchExe == null) ? string.Empty : game.LaunchExe);
			gameInformation.LaunchParameters = ((game.LaunchParams == null) ? string.Empty : game.LaunchParams);
			gameInformation.WorkPath = ((game.WorkPath == null) ? string.Empty : game.WorkPath);
			gameInformation.Group = game.Group.ToGameGroups();
			gameInformation.DistributionPlatform = game.Category.ToGameDistributionPlatforms();
			gameInformation.ActionType = GameInformationActionTypes.AddManuallyFailed;
			gameInformation.CoverType = game.CoverType.ToGameCoverType();
			gameInformation.Description = description;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		/// <summary>
		/// Records the Normal group through the string overload, whatever the game's Group is.
		/// </summary>
		public void AddManually(Game game)
		{
			AddManually(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Category.ToGameDistributionPlatforms(), game.CoverType.ToGameCoverType());
		}

		public void AddManually(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = GameGroups.Normal;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.AddManually;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		public void Change(Game game)
		{
			Change(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Group.ToGameGroups(), game.Category.ToGameDistributionPlatforms(), game.CoverType.ToGameCoverType());
		}

		/// <summary>
		/// Records a Changed action with the given group; each call adds a separate entry, so three
		/// edits of one game produce three records.
		/// </summary>
		public void Change(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = group;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.Changed;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		/// <summary>
		/// Takes the cover type as a separate argument instead of reading game.CoverType, so the
		/// caller chooses which cover is reported.
		/// </summary>
		public void Delete(Game game, GameCoverType coverType)
		{
			Delete(game.OriginName ?? string.Empty, game.Name ?? string.Empty, game.LaunchExe ?? string.Empty, game.LaunchParams ?? string.Empty, game.WorkPath ?? string.Empty, game.Category.ToGameDistributionPlatforms(), coverType.ToGameCoverType());
		}

		/// <summary>
		/// Marks the record with the Deleted group and the Delete action.
		/// </summary>
		public void Delete(string gameName, string nickName, string lanchExePath, string lanchParameters, string workPath, GameDistributionPlatforms distribution, GameCoverTypes coverType)
		{
			GameInformation gameInformation = new GameInformation();
			gameInformation.Timestamp = DCSFormater.GetUtcNow();
			gameInformation.GameName = ((gameName == null) ? string.Empty : gameName);
			gameInformation.Nickname = ((nickName == null) ? string.Empty : nickName);
			gameInformation.LaunchExePath = ((lanchExePath == null) ? string.Empty : lanchExePath);
			gameInformation.LaunchParameters = ((lanchParameters == null) ? string.Empty : lanchParameters);
			gameInformation.WorkPath = ((workPath == null) ? string.Empty : workPath);
			gameInformation.Group = GameGroups.Deleted;
			gameInformation.DistributionPlatform = distribution;
			gameInformation.ActionType = GameInformationActionTypes.Delete;
			gameInformation.CoverType = coverType;
			gameInformation.Description = string.Empty;
			GameInformation item = gameInformation;
			lock (_syncRoot)
			{
				_gameInfos.Add(item);
			}
		}

		/// <summary>
		/// Queries the install state of the distribution clients once, then appends one record for
		/// each of five clients.
		/// </summary>
		public async Task RefreshDistributionClientInstallationAsync()
		{
			// The await comes before the lock is taken; C# does not allow await inside a lock
			// statement, and waiting here does not block the other record methods.
			GamePlantformInstallationStates result = await GamePlantformInstallationStates.GetGamePlantformInstallationStatesAsync();
			GamePlantformInstallationStates plantformStates = result;
			// One timestamp is shared by all five records, so they can be grouped as a single
			// snapshot.
			string utcNow = DCSFormater.GetUtcNow();
			GameDistributionClientInstallation steamGameInstallation = new GameDistributionClientInstallation
			{
				Timestamp = utcNow,
				DistributionPlatform = GameDistributionPlatforms.Steam,
				IsInstalled = plantformStates.IsSteamInstalled
			};
			GameDistributionClientInstallation originGameInstallation = new GameDistributionClientInstallation
			{
				Timestamp = utcNow,
				DistributionPlatform = GameDistributionPlatforms.Origin,
				IsInstalled = plantformStates.IsOriginInstalled
			};
			GameDistributionClientInstallation playfireGameInstallation = new GameDistributionClientInstallation
			{
				Timestamp = utcNow,
				DistributionPlatform = GameDistributionPlatforms.Playfire,
				IsInstalled = plantformStates.IsPlayfireInstalled
			};
			GameDistributionClientInstallation battleNetGameInstallation = new GameDistributionClientInstallation
			{
				Timestamp = utcNow,
				DistributionPlatform = GameDistributionPlatforms.BattleNet,
				IsInstalled = plantformStates.IsBattleNetInstalled
			};
			GameDistributionClientInstallation uplayGameInstallation = new GameDistributionClientInstallation
			{
				Timestamp = utcNow,
				DistributionPlatform = GameDistributionPlatforms.Uplay,
				IsInstalled = plantformStates.IsUplayInstalled
			};
			// The five adds happen under one lock, so a concurrent SerializeAvroDataToFileAync
			// snapshot holds either all of them or none.
			lock (_syncRoot)
			{
				_distributionClientInstallations.Add(steamGameInstallation);
				_distributionClientInstallations.Add(originGameInstallation);
				_distributionClientInstallations.Add(playfireGameInstallation);
				_distributionClientInstallations.Add(battleNetGameInstallation);
				_distributionClientInstallations.Add(uplayGameInstallation);
			}
		}
	}
}
