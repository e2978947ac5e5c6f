/*
 * Backs the add-game dialog. On construction it fills ScannedGames with the game box's non-deleted
 * games, then appends games from the local scanner. It also inserts a file the user browses to
 * (.exe, .lnk or .url) at the top of the list, unless that path is already listed. Adding a game
 * goes through the scanner, removes the game from the list, broadcasts it by message and records
 * it with the detect module. Closing sends whether anything was added, then closes the modal
 * window. DataRepository.Default must hold a VMGameBox under "GameBoxVM", or the casts yield null.
 */
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.Games;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.ViewModel.Games
{
	public class VMAddGame : BaseViewModel
	{
		public VMAddGame()
		{
			this.ScannedGames = new ObservableCollection<InstalledGame>();
			// Subscribed before scanning so each add updates IsShowNoGameTip.
			this.ScannedGames.CollectionChanged += this.ScannedGames_CollectionChanged;
			// Async void, so the constructor returns before the scan ends and the caller cannot
			// observe its exceptions.
			this.ScanningGamesAsync();
		}

		public bool IsShowNoGameTip
		{
			get
			{
				return this._isShowNoGameTip;
			}
			set
			{
				if (this._isShowNoGameTip != value)
				{
					this._isShowNoGameTip = value;
					base.RaisePropertyChanged("IsShowNoGameTip");
				}
			}
		}

		public ObservableCollection<InstalledGame> ScannedGames { get; set; }

		public ICommand BrowserGameCommand
		{
			get
			{
				if (this._browserGameCommand == null)
				{
					this._browserGameCommand = new RelayCommand(new Action(this.BrowserGame));
				}
				return this._browserGameCommand;
			}
		}

		private async void BrowserGame()
		{
			string filter = string.Format("{0}|*.exe;*.lnk;*.url;", UtilityHelper.GetStringResources("FileBrowserFilterProgramTitle"));
			// Default extension .exe; the dialog starts in the x86 Program Files folder.
			FileDialogResult dialogResult = FileDialogService.ShowOpenFileDialog(filter, ".exe", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
			if (!dialogResult.IsValid)
			{
				return;
			}
			Tuple<OperateResult, InstalledGame> result = await IxtelinGameScanner.Instance.GetFileBasicInfoAsync(dialogResult.FileName);
			// A duplicate is detected by matching FullPath. The else branch handles a failed
			// lookup, a null game and an already-listed path alike.
			if (result.Item1 == OperateResult.Success && result.Item2 != null && !this.ScannedGames.Any((InstalledGame f) => f.FullPath == result.Item2.FullPath))
			{
				// Index 0 puts the browsed file ahead of the scanned entries.
				this.ScannedGames.Insert(0, result.Item2);
				UtilityHelper.PrintLog("Browse game: " + dialogResult.FileName, null, false);
				UtilityHelper.PrintLog("GetFileBasicInfoAsync->FullPath: " + result.Item2.FullPath, null, false);
			}
			else
			{
				UtilityHelper.PrintLog(string.Format("Get file basic information failed: {0}", dialogResult.FileName), null, true);
			}
		}

		public ICommand AddGameCommand
		{
			get
			{
				if (this._addGameCommand == null)
				{
					this._addGameCommand = new RelayCommand<InstalledGame>(new Action<InstalledGame>(this.AddGame), new Func<InstalledGame, bool>(this.CanAddGame));
				}
				return this._addGameCommand;
			}
		}

		/// <summary>
		/// The argument is ignored; only the in-progress flag decides.
		/// </summary>
		private bool CanAddGame(InstalledGame game)
		{
			return !this._isAddingGame;
		}

		private async void AddGame(InstalledGame addedGame)
		{
			// Set before the await so CanAddGame reports false while the scanner works.
			this._isAddingGame = true;
			VMGameBox vmgb = DataRepository.Default["GameBoxVM"] as VMGameBox;
			// ToArray takes a snapshot of non-deleted games, so the scanner gets a fixed set.
			Game[] existedUserGames = (from g in vmgb.ShowGameCollection
			where g.Group != GameGroupType.Deleted
			select g).ToArray<Game>();
			Game newGame = await IxtelinGameScanner.Instance.AddUserGameAsync(addedGame, existedUserGames);
			// A null result means the add failed: the flag is cleared, a tip is shown, and the
			// game stays in ScannedGames.
			if (newGame == null)
			{
				this._isAddingGame = false;
				this.ShowTipDialog("Games_AddGameFailed");
			}
			else
			{
				this.ScannedGames.Remove(addedGame);
				// Never reset, so CloseWindowCommand reports an add for the rest of the dialog's
				// life.
				this._isAddedGame = true;
				base.MessengerInstance.Send<AddBrowsedGamesNotifyMessage>(new AddBrowsedGamesNotifyMessage(new[] { newGame }));
				this._isAddingGame = false;
				// Not awaited; the command finishes before the detect module has saved its data.
				this.CollectManuallyAddGame(newGame);
			}
		}

		public ICommand CloseWindowCommand
		{
			get
			{
				if (this._closeWindowCommand == null)
				{
					this._closeWindowCommand = new RelayCommand(delegate()
					{
						AddGameViewCloseNotifyMessage notifyMsg;
						if (this._isAddedGame)
						{
							VMGameBox vmgb = DataRepository.Default["GameBoxVM"] as VMGameBox;
							// The message carries the game box's current selection, read at close
							// time.
							notifyMsg = new AddGameViewCloseNotifyMessage(true, vmgb.CurrentSelectedGame);
						}
						else
						{
							notifyMsg = new AddGameViewCloseNotifyMessage(false, null);
						}
						base.MessengerInstance.Send<AddGameViewCloseNotifyMessage>(notifyMsg);
						// The message is sent before the window is closed.
						ViewModelLocator.MainWindowVM.CloseModalWindow(this);
					});
				}
				return this._closeWindowCommand;
			}
		}

		private async void ScanningGamesAsync()
		{
			VMGameBox vmgb = DataRepository.Default["GameBoxVM"] as VMGameBox;
			// A list copy so the scanner below works on a fixed set that still includes Deleted
			// games.
			List<Game> shownGames = vmgb.ShowGameCollection.ToList<Game>();
			IEnumerable<Game> existedUserGames = from g in shownGames
			where g.Group != GameGroupType.Deleted
			select g;
			foreach (Game game in existedUserGames)
			{
				InstalledGame installedGame = new InstalledGame
				{
					Name = game.Name,
					FullPath = ((!string.IsNullOrEmpty(game.LaunchExe)) ? game.LaunchExe : game.LaunchUrl),
					Param = game.LaunchParams,
					OriginalPath = game.LaunchExe,
					Icon = game.DisplayIconPath,
					IconSource = game.IconSource,
					WorkPath = game.WorkPath
				};
				this.ScannedGames.Add(installedGame);
			}
			IList<InstalledGame> list = await IxtelinGameScanner.Instance.GetLocalGamesAsync(shownGames);
			foreach (InstalledGame game in list)
			{
				// The icon is loaded on a worker thread. Each one is awaited before its game is
				// added, so games appear one by one in list order, and Add runs after the await
				// resumes.
				await Task.Run<BitmapSource>(delegate()
				{
					return game.IconSource = SystemFileHelper.GetGameIcon(game.Icon);
				});
				this.ScannedGames.Add(game);
			}
		}

		private void ScannedGames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Becomes true again if the user adds the last remaining game.
			this.IsShowNoGameTip = (this.ScannedGames.Count == 0);
		}

		private void ShowTipDialog(string content)
		{
			VMDialogWindow dialogWindowVM = ViewModelLocator.DialogWindowVM;
			dialogWindowVM.Caption = UtilityHelper.GetStringResources("InformationTitle");
			dialogWindowVM.Content = UtilityHelper.GetStringResources(content);
			dialogWindowVM.Show();
		}

		private async void CollectManuallyAddGame(Game game)
		{
			IGameDetectModule igameDetectModule = DCSService.GetDetectModule<IGameDetectModule>();
			// With no detect module registered, the manual add is not recorded.
			if (igameDetectModule != null)
			{
				igameDetectModule.AddManually(game);
				await ((IDetectModule)igameDetectModule).TrySerializeAvroDataToFileAync();
			}
		}

		public const string IsShowNoGameTipPropertyName = "IsShowNoGameTip";

		/// <summary>
		/// Starts true to match the empty list before any scan results arrive.
		/// </summary>
		private bool _isShowNoGameTip = true;

		private bool _isAddedGame;

		private bool _isAddingGame;

		private RelayCommand _browserGameCommand;

		private RelayCommand<InstalledGame> _addGameCommand;

		private RelayCommand _closeWindowCommand;
	}
}
