/*
 * Drives the modal dialog for adding a game by hand. BrowseGame asks the attached view for a file
 * and accepts only .exe, .lnk or .url. It then gets the file's basic info from the game scanner,
 * keeps it in _gameInfo, and shows the matching existing game or a newly built one in the
 * cover-art editor part. Add registers _gameInfo with the scanner, applies the editor's cover by
 * the new game's GUID, records statistics and closes the window. Browsing does nothing until
 * ViewLoaded has supplied a view, and AddCommand stays disabled until a browse has filled
 * _gameInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.Games;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using WColor = System.Windows.Media.Color;

namespace Ixtelin.Evnelia.ViewModel.Games
{
	public class VMAddGameNew : BaseViewModel
	{
		#region Init
		private IAddGameView _view;
		/// <summary>
		/// Filled by a successful browse and read by Add and CanAdd; a later browse that fails
		/// keeps the earlier value.
		/// </summary>
		private InstalledGame _gameInfo;

		public VMAddGameNew()
		{
			// The editor part comes from the locator at construction and may be null, which is why
			// every editor helper below checks it first.
			_partEditCoverArt = ViewModelLocator.EditGameCoverArt;
		}

		public void ViewLoaded(IAddGameView view)
		{
			_view = view;

			EditGameCoverArtViewLoaded();
		}

		public void ViewUnloaded()
		{
			EditGameCoverArtViewUnloaded();

			_view = null;
		}

		public void SetCoverBackgroundColor(WColor color)
		{
			if (_partEditCoverArt == null)
			{
				return;
			}

			_partEditCoverArt.IsCustomCoverBackground = true;
			_partEditCoverArt.CoverBackground = new System.Windows.Media.SolidColorBrush(color);
		}

		/// <summary>
		/// Only when a VR product matches the launch executable and has a local cover are the icon
		/// and cover type replaced; otherwise the game is left as it was.
		/// </summary>
		private async Task LoadVRCover(Game game)
		{
			var vrProduct = VRService.Default.GetProductByLauncher(game.LaunchExe);
			if (vrProduct == null)
			{
				return;
			}

			var coverSource = await vrProduct.LoadLocalCoverAsync();
			if (coverSource == null)
			{
				return;
			}

			game.IconSource = coverSource;
			game.CoverType = GameCoverType.VR;
		}
		#endregion

		#region View
		public const string GamePathPropertyName = "GamePath";
		private string _gamePath;

		public string GamePath
		{
			get
			{
				return _gamePath;
			}
			set
			{
				if (string.Equals(_gamePath, value))
				{
					return;
				}

				_gamePath = value;
				RaisePropertyChanged(GamePathPropertyName);
			}
		}
		#endregion

		#region Part
		public const string PartEditCoverArtPropertyName = "PartEditCoverArt";
		private VMEditCoverArt _partEditCoverArt;

		public VMEditCoverArt PartEditCoverArt
		{
			get
			{
				return _partEditCoverArt;
			}
		}
		#endregion

		#region BrowseGameCommand
		private RelayCommand _browseGameCommand;

		public ICommand BrowseGameCommand
		{
			get
			{
				return _browseGameCommand ?? (_browseGameCommand = new RelayCommand(BrowseGame, CanBrowseGame));
			}
		}

		private async void BrowseGame()
		{
			string path;
			if (!ViewBrowseGame(out path))
			{
				return;
			}
            
			var fileInfo = new FileInfo(path);
			// FileInfo.Extension includes the dot, and lowering it lets names such as GAME.EXE
			// pass the check.
			var extension = (fileInfo.Extension ?? string.Empty).ToLowerInvariant();
			if ((extension != ".exe") && (extension != ".lnk") && (extension != ".url"))
			{
				ShowAddGameFailed();
				return;
			}

			// Without the game box view model the browse ends silently, before GamePath changes
			// and without the failure dialog Add shows in the same case.
			var vmGameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
			if (vmGameBox == null)
			{
				return;
			}
            
			// GamePath is set before the scan, so the chosen path stays shown even when the scan
			// below fails.
			GamePath = path;

			var currentGames = vmGameBox.GetGames();
			var gameInfoResult = await IxtelinGameScanner.Instance.GetFileBasicInfoAsync(path);

			if ((gameInfoResult.Item1 != OperateResult.Success) || (gameInfoResult.Item2 == null))
			{
				UtilityHelper.PrintLog(string.Format("[AddGame] > [BrowseGame] IxtelinGameScanner.GetFileBasicInfoAsync failed: {0}", path), null, true);
				return;
			}

			var info = gameInfoResult.Item2;

			_gameInfo = info;

			// A game already in the box is reused when its launch executable or launch URL equals
			// the resolved full path; otherwise a new Game gets a fresh GUID and a generated cover
			// name and icon.
			var game = currentGames.FirstOrDefault(p => (p.LaunchExe == info.FullPath) || (p.LaunchUrl == info.FullPath));
			if (game == null)
			{
				game = new Game
				{
					GUID = Guid.NewGuid(),
					OriginName = info.Name,
					Name = info.Name,
					WorkPath = info.WorkPath,
					LaunchExe = info.FullPath,
					LaunchParams = info.Param,
					CoverName = IxtelinGameScanner.GenerateGameCoverName(info.Name)
				};
				game.IconSource = IxtelinGameScanner.Instance.GenerateGameIcon(game);
			}

			// Runs before the game reaches the editor, so the editor starts from the VR cover when
			// one exists.
			await LoadVRCover(game); //load vr icon
			EditGameCoverArtSetGame(game);
			

			// _gameInfo has just changed, so the Add button must re-query CanAdd.
			RaiseAddCommandCanExecute();
		}

		private bool CanBrowseGame()
		{
			return true;
		}
		#endregion

		#region AddCommand
		private RelayCommand _addCommand;

		public ICommand AddCommand
		{
			get
			{
				return _addCommand ?? (_addCommand = new RelayCommand(Add, CanAdd));
			}
		}

		private async void Add()
		{
			if (_gameInfo == null)
			{
				return;
			}

		    if (_partEditCoverArt == null)
		        return;

		    // The editor's game is taken only to describe failures in the statistics; the game
		    // actually added is the one the scanner returns.
		    var gameTmp = _partEditCoverArt.Game;

			var vmGameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
			List<Game> currentGames = null;
			if (vmGameBox != null)
			{
				currentGames = vmGameBox.GetGames();
			}
			else
			{
				ShowAddGameFailed();

				// 上传大数据统计
                var addGameResultJson = "GameBoxVM is null or GameBoxVM.ShowGameCollection is null";
                CollectManuallyAddGameFailed(gameTmp, addGameResultJson);

				UtilityHelper.PrintLog("[AddGame] > [Add] GameBoxVM is null or GameBoxVM.ShowGameCollection is null", null, true);
				return;
			}

			var game = await IxtelinGameScanner.Instance.AddUserGameAsync(_gameInfo, currentGames);
			UtilityHelper.PrintLog("[AddGame] > [Add] IxtelinGameScanner.Instance.AddUserGameAsync end", null, true);
			// A null game counts as failure: dialog, failure statistics and an early return with
			// the window still open.
			if (game == null)
			{
				ShowAddGameFailed();

				// 上传大数据统计
                var addGameResultJson = "IxtelinGameScanner add game failed";
                CollectManuallyAddGameFailed(gameTmp, addGameResultJson);

                UtilityHelper.PrintLog("[AddGame] > [Add] IxtelinGameScanner.Instance.AddUserGameAsync failed", null, true);
				return;
			}

			// The cover type, source and background come from the editor part's current state and
			// are applied by the GUID of the game the scanner created.
			await IxtelinGameScanner.Instance.SetGameCover(
				game.GUID,
				_partEditCoverArt.CoverType,
				_partEditCoverArt.CoverSource,
				_partEditCoverArt.CoverBackground);
			UtilityHelper.PrintLog("[AddGame] > [Add] IxtelinGameScanner.Instance.SetGameCover end", null, true);

			// CollectManuallyAddGame is async void, so this call does not wait for the statistics
			// to be written before the window closes.
			CollectManuallyAddGame(game);
			UtilityHelper.PrintLog("[AddGame] > [Add] CollectManuallyAddGame end", null, true);

			Close(game);
			UtilityHelper.PrintLog("[AddGame] > [Add] Close end", null, true);
		}

		private bool CanAdd()
		{
			return _gameInfo != null;
		}

		private void RaiseAddCommandCanExecute()
		{
			if (_addCommand != null)
			{
				_addCommand.RaiseCanExecuteChanged();
			}
		}

		private void DeleteFile(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		#endregion

		#region CancelCommand
		private RelayCommand _cancelCommand;

		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));
			}
		}

		/// <summary>
		/// Passing null closes the window without sending the close message, so listeners learn of
		/// no added game.
		/// </summary>
		private void Cancel()
		{
			Close(null);
		}

		private bool CanCancel()
		{
			return true;
		}
		#endregion

		#region EditGameCoverArt
		private void EditGameCoverArtViewLoaded()
		{
			if (_partEditCoverArt == null)
			{
				return;
			}

			_partEditCoverArt.OnViewLoad();
		}

		private void EditGameCoverArtViewUnloaded()
		{
			if (_partEditCoverArt == null)
			{
				return;
			}

			_partEditCoverArt.OnViewUnload();
		}

		/// <summary>
		/// OnViewLoad is called again after the game is set so the editor reloads for the newly
		/// chosen game.
		/// </summary>
		private void EditGameCoverArtSetGame(Game game)
		{
			if (_partEditCoverArt == null)
			{
				return;
			}

			_partEditCoverArt.Game = game;
			_partEditCoverArt.OnViewLoad();
		}

		private void EditGameCoverArtSave()
		{
			if (_partEditCoverArt == null)
			{
				return;
			}

			if (_partEditCoverArt.SaveCommand.CanExecute(null))
			{
				_partEditCoverArt.SaveCommand.Execute(null);
			}
		}

		private Game EditGameCoverArtGetGame()
		{
			if (_partEditCoverArt == null)
			{
				return null;
			}

			return _partEditCoverArt.Game;
		}
		#endregion

		#region View
		private void Close(Game addedGame)
		{
			if (addedGame != null)
			{
				// Only a successful add sends the message, flagged true with the added game;
				// closing the modal window happens in every case.
				MessengerInstance.Send(new AddGameViewCloseNotifyMessage(true, addedGame));
			}

			ViewModelLocator.MainWindowVM.CloseModalWindow(this);
		}
		#endregion

		#region View
		private bool ViewBrowseGame(out string path)
		{
			path = null;
			if (_view == null)
			{
				return false;
			}

			return _view.BrowseGame(out path);
		}

		private void ShowAddGameFailed()
		{
			ShowTipDialog("Games_AddGameFailed");
		}

		/// <summary>
		/// content is a string-resource key, not display text; the caption is always the
		/// InformationTitle resource.
		/// </summary>
		private void ShowTipDialog(string content)
		{
			var dialogVM = ViewModelLocator.DialogWindowVM;
			dialogVM.Caption = UtilityHelper.GetStringResources("InformationTitle");
			dialogVM.Content = UtilityHelper.GetStringResources(content);
			dialogVM.Show();
		}
		#endregion

		#region UploadData
        /// <summary>
        /// 上传手动添加游戏的大数据统计
        /// </summary>
        /// <param name="game"></param>
		private async void CollectManuallyAddGame(Game game)
		{
            try
            {
                // Any exception is logged instead of thrown, so a statistics failure cannot
                // disturb the add flow that fired this call without awaiting it.
                var gameDetectModule = DCSService.GetDetectModule<IGameDetectModule>();
                if (gameDetectModule != null)
                {
                    gameDetectModule.AddManually(game);
                    await gameDetectModule.TrySerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMAddGameNew] CollectManuallyAddGame failed.\r\n{0}", ex), null, true);
            }
		}

        /// <summary>
        /// 上传手动添加游戏失败的大数据统计
        /// </summary>
        /// <param name="game"></param>
        /// <param name="description"></param>
        private async void CollectManuallyAddGameFailed(Game game, string description)
        {
            try
            {
                var gameDetectModule = DCSService.GetDetectModule<IGameDetectModule>();
                if (gameDetectModule != null)
                {
                    // Records the failure with the caller's description text, then writes the
                    // collected data to file.
                    gameDetectModule.AddManuallyFailed(game, description);
                    await gameDetectModule.TrySerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMAddGameNew] CollectManuallyAddGameFailed failed.\r\n{0}", ex), null, true);
            }
        }
		#endregion
	}
}
