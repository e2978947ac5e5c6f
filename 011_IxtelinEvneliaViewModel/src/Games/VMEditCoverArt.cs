/*
 * Drives a modal editor that lets the user show a game as a default cover image, a cropped custom
 * image, or its icon on a colored background. Game must be set before the view calls OnViewLoad.
 * That call reads the game's current cover type and background, builds the custom and default
 * cover paths, loads a preview and fills the palette. ChangeCoverArt sends a chosen picture to the
 * crop view model, whose Closed event returns it as a custom cover, and ResetToDefault goes back
 * to the default file or the extracted icon. Save writes or deletes the custom PNG, stores or
 * clears the per-game background, copies the edits onto Game and closes the window.
 */
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMEditCoverArt : BaseViewModel
    {
        public const string GamePropertyName = "Game";
        /// <summary>
        /// Set in OnViewLoad to "&lt;DefaultGameCoverDirectory&gt;\&lt;CoverName&gt;.png", or to
        /// the VR product's CoverPath when that file is missing and a product matches the launcher.
        /// </summary>
        private string _defaultGameCoverPath;
        /// <summary>
        /// Save writes the PNG to this path and DeleteCustomCoverFileAsync removes it from here. It
        /// stays null until OnViewLoad runs, so those steps do nothing before then.
        /// </summary>
        private string _customGameCoverPath;
        /// <summary>
        /// Background color captured in OnViewLoad, or black if the game had no background. CanSave
        /// compares against it to detect a background edit.
        /// </summary>
        private Color _originalCoverBackground;

        private Game _game;
        public Game Game
        {
            get
            {
                return _game;
            }
            set
            {
                if (_game != value)
                {
                    _game = value;
                    // HasGame is derived from _game, so it is raised together with Game.
                    this.RaisePropertyChanged(GamePropertyName);
                    this.RaisePropertyChanged(HasGamePropertyName);
                }
            }
        }

        public const string HasGamePropertyName = "HasGame";
        public bool HasGame
        {
            get
            {
                return _game != null;
            }
        }

        public const string CoverTypePropertyName = "CoverType";
        private GameCoverType _coverType;
        public GameCoverType CoverType
        {
            get
            {
                return _coverType;
            }
            set
            {
                if (_coverType != value)
                {
                    _coverType = value;
                    this.RaisePropertyChanged(CoverTypePropertyName);
                    // CanSave and CanResetToDefault both branch on CoverType, so their buttons are
                    // refreshed here.
                    RaiseResetToDefaultCommandCanExecute();
                    RaiseSaveCommandCanExecute();
                }
            }
        }

        public const string CoverSourcePropertyName = "CoverSource";
        private BitmapSource _coverSource;
        public BitmapSource CoverSource
        {
            get
            {
                return _coverSource;
            }
            set
            {
                if (_coverSource != value)
                {
                    _coverSource = value;
                    this.RaisePropertyChanged(CoverSourcePropertyName);
                }
            }
        }

        public const string CoverBackgroundPropertyName = "CoverBackground";
        private Brush _coverBackground;
        public Brush CoverBackground
        {
            get
            {
                return _coverBackground;
            }
            set
            {
                if (_coverBackground != value)
                {
                    _coverBackground = value;
                    this.RaisePropertyChanged(CoverBackgroundPropertyName);
                }
            }
        }

        private bool _isCustomCoverBackground;
        public string IsCustomCoverBackgroundPropertyName = "IsCustomCoverBackground";
        public bool IsCustomCoverBackground
        {
            get
            {
                return _isCustomCoverBackground;
            }
            set
            {
                if (_isCustomCoverBackground != value)
                {
                    _isCustomCoverBackground = value;
                    this.RaisePropertyChanged(IsCustomCoverBackgroundPropertyName);
                    RaiseResetToDefaultCommandCanExecute();
                    RaiseSaveCommandCanExecute();
                }
            }
        }

        private bool _isCustomCoverChanged;
        public string IsCustomCoverChangedPropertyName = "IsCustomCoverChanged";
        public bool IsCustomCoverChanged
        {
            get
            {
                return _isCustomCoverChanged;
            }
            set
            {
                if (_isCustomCoverChanged != value)
                {
                    _isCustomCoverChanged = value;
                    this.RaisePropertyChanged(IsCustomCoverChangedPropertyName);
                    RaiseResetToDefaultCommandCanExecute();
                    RaiseSaveCommandCanExecute();
                }
            }
        }

        public const string PaletteColorsPropertyName = "PaletteColors";
        /// <summary>
        /// Starts as an empty array rather than null, so OnViewLoad's empty check fills it with
        /// defaults when no icon palette was built.
        /// </summary>
        IEnumerable<Color> _paletteColors = new Color[0];
        public IEnumerable<Color> PaletteColors
        {
            get
            {
                return _paletteColors;
            }
            set
            {
                if (_paletteColors != value)
                {
                    _paletteColors = value;
                    this.RaisePropertyChanged(PaletteColorsPropertyName);
                }
            }
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand 
                    ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));
            }
        }

        /// <summary>
        /// Closes without persisting anything; edits only reach Game through Save.
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        public bool CanCancel()
        {
            return true;
        }

        private RelayCommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand 
                    ?? (_saveCommand = new RelayCommand(Save, CanSave));
            }
        }

        public async void Save()
        {
            Game game = Game;
            if (game == null)
            {
                return;
            }

            // Choosing the default cover removes any custom PNG so it no longer exists on disk.
            if (CoverType == GameCoverType.DefaultCover)
            {
                await DeleteCustomCoverFileAsync();
            }
            else if (CoverType == GameCoverType.CustomCover)
            {
                // The path is empty only if OnViewLoad never ran, in which case nothing is saved
                // and the window stays open.
                if (string.IsNullOrEmpty(_customGameCoverPath))
                {
                    return;
                }
                // An unchanged custom cover is already on disk; it is only re-encoded after a new
                // crop.
                if(IsCustomCoverChanged)
                {
                    await Task.Run(() =>
                    {
                        SystemFileHelper.SavePngImage(_customGameCoverPath, this.CoverSource);
                    });
                }
            }
            else if (CoverType == GameCoverType.Icon)
            {
                // Icon mode also discards the custom PNG, then records whether this game keeps a
                // user-chosen background.
                await DeleteCustomCoverFileAsync();

                GameCoverBackgroundConfig config = await GameCoverBackgroundConfig.GetConfigAsync();
                if (IsCustomCoverBackground)
                {
                    if (CoverBackground != null)
                    {
                        // The cast expects a SolidColorBrush; any other brush type would throw
                        // InvalidCastException.
                        config.SetGameBackground(game.OriginName, ((SolidColorBrush)CoverBackground).Color);
                    }
                }
                else
                {
                    // Removing the override for this OriginName means no stored background remains
                    // for the game.
                    config.ClearGameBackground(game.OriginName);
                }
                await GameCoverBackgroundConfig.UpdateConfigAsync(config);
            }

            // Runs after the disk and config work has been awaited, so Game only changes once
            // persistence has finished.
            game.CoverType = this.CoverType;
            game.IconSource = this.CoverSource;
            game.IconBackground = this.CoverBackground;

            Close();
        }

        public bool CanSave()
        {
            Game game = Game;
            if (game == null)
            {
                return false;
            }

            // Custom mode is saveable only after a crop has set IsCustomCoverChanged; reselecting
            // an existing custom cover is not.
            if (CoverType == GameCoverType.CustomCover && IsCustomCoverChanged)
            {
                return true;
            }
            else if (CoverType == GameCoverType.Icon)
            {
                // Icon mode is saveable when the background differs from the loaded one or the
                // game was not already in icon mode. Example: loaded black, user picks fbb35f, so
                // this returns true.
                if (CoverBackground != null && _originalCoverBackground != ((SolidColorBrush)CoverBackground).Color)
                {
                    return true;
                }
                if(game.CoverType != GameCoverType.Icon)
                {
                    return true;
                }
            }
            else if(CoverType == GameCoverType.DefaultCover && game.CoverType != GameCoverType.DefaultCover)
            {
                return true;
            }

            return false;
        }

        private void RaiseSaveCommandCanExecute()
        {
            if (_saveCommand != null)
            {
                _saveCommand.RaiseCanExecuteChanged();
            }
        }

        private RelayCommand _resetToDefaultCommand;
        public ICommand ResetToDefaultCommand
        {
            get
            {
                return _resetToDefaultCommand
                    ?? (_resetToDefaultCommand = new RelayCommand(ResetToDefault, CanResetToDefault));
            }
        }

        /// <summary>
        /// Only enabled while Game is non-null (see CanResetToDefault), which the icon branch
        /// relies on when reading LaunchExe.
        /// </summary>
        public async void ResetToDefault()
        {
            Game game = Game;

            bool isDefaultCoverExist = false;
            if (!string.IsNullOrEmpty(_defaultGameCoverPath))
            {
                // Existence is checked on a worker thread to keep the UI responsive.
                isDefaultCoverExist = await Task<bool>.Run(() =>
                {
                    return File.Exists(_defaultGameCoverPath);
                });
            }
            if (isDefaultCoverExist)
            {
                this.CoverType = GameCoverType.DefaultCover;

                BitmapSource originCover = await Task.Run(() =>
                {
                    // The bitmap is built on a worker thread and frozen so the UI thread can use
                    // it.
                    BitmapSource cover = ImageHelper.CreateThumbnail(_defaultGameCoverPath, 243, 135, BitmapCacheOption.OnLoad, BitmapCreateOptions.IgnoreImageCache);
                    if (cover != null && !cover.IsFrozen)
                    {
                        cover.Freeze();
                    }
                    return cover;
                });
                this.CoverSource = originCover;
            }
            else
            {
                BitmapSource icon = null;
                // The launcher executable is tried first and its failures are ignored.
                // DisplayIconPath is only tried when that gives no icon, and its failures are
                // logged.
                try
                {
                    if (!String.IsNullOrEmpty(game.LaunchExe))
                    {
                        icon = await Task.Run(() =>
                        {
                            return SystemFileHelper.GetGameIcon(game.LaunchExe);
                        });
                    }
                }
                catch
                {
                }

                try
                {
                    if (icon == null && !String.IsNullOrEmpty(game.DisplayIconPath))
                    {
                        icon = await Task.Run(() =>
                        {
                            return SystemFileHelper.GetGameIcon(game.DisplayIconPath);
                        });
                    }
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("ResetToDefault GetGameIcon failed: {0}", e), null, true);
                }

                // Icon mode is selected even when no icon was found, leaving CoverSource null.
                this.CoverType = GameCoverType.Icon;
                this.CoverSource = icon;

                if (this.CoverSource != null)
                {
     
                    Brush gameBackground = await Task.Run(() =>
                    {
                        return (Brush)SystemFileHelper.GetGameIconBackground(this.CoverSource);
                    });

                    // The background and palette are both derived from the extracted icon.
                    this.CoverBackground = gameBackground;

                    this.PaletteColors = CreatePaletteColors(this.CoverSource);
                }
                else
                {
                    // Without an icon the background falls back to black and PaletteColors keeps
                    // its previous values.
                    this.CoverBackground = Brushes.Black;
                }                
                // Marks the background as derived, so a later Save clears any stored override.
                this.IsCustomCoverBackground = false;
            }
        }

        /// <summary>
        /// Reset is offered for a custom cover or an icon with a user-chosen background. For the
        /// default cover, or an icon with a derived background, it stays disabled.
        /// </summary>
        public bool CanResetToDefault()
        {
            if (Game == null)
            {
                return false;
            }

            if (CoverType == GameCoverType.CustomCover)
            {
                return true;
            }
            else if (CoverType == GameCoverType.Icon && IsCustomCoverBackground)
            {
                return true;
            }

            return false;
        }

        private void RaiseResetToDefaultCommandCanExecute()
        {
            if (_resetToDefaultCommand != null)
            {
                _resetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }

        private RelayCommand _changeCoverArtCommand;
        public ICommand ChangeCoverArtCommand
        {
            get
            {
                return _changeCoverArtCommand
                    ?? (_changeCoverArtCommand = new RelayCommand(ChangeCoverArt, CanChangeCoverArt));
            }
        }

        public void ChangeCoverArt()
        {
            // The dialog opens in the user's Pictures folder with a localized filter title and
            // .png as the default extension.
            FileDialogResult result = FileDialogService.ShowOpenFileDialog(string.Format("{0} (*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", UtilityHelper.GetStringResources("FileBrowserFilterImageTitle")), "*.png", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            if (result.IsValid)
            {
                // The crop view model comes from the locator and receives the same Game before the
                // picture is handed over.
                VMCropCoverArt vm = ViewModelLocator.CropGameCoverArt;
                vm.Game = this.Game;
                try
                {
                    // OnLoad reads the whole file up front, and Freeze allows the bitmap to be
                    // shared across threads.
                    BitmapSource source = ImageHelper.CreateBitmapSource(result.FileName, BitmapCacheOption.OnLoad, BitmapCreateOptions.None);
                    source.Freeze();
                    vm.CoverSource = source;
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("Open picture failed: {0}", e), null, true);
                    // A picture that fails to load is logged and the crop window is never shown or
                    // subscribed to.
                    return;
                }
                // Subscribed before the modal window opens; the handler detaches itself on close.
                vm.Closed += OnCropCoverViewModelClosed;
                ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true, null);
            }
        }

        public bool CanChangeCoverArt()
        {
            return Game!=null;
        }

        private void RaiseChangeCoverArtCommandCanExecute()
        {
            if (_changeCoverArtCommand != null)
            {
                _changeCoverArtCommand.RaiseCanExecuteChanged();
            }
        }

        public VMEditCoverArt()
        {           
        }

        /// <summary>
        /// With no Game set, only the default palette and the command refreshes run.
        /// </summary>
        public async void OnViewLoad()
        {
            Game game = this.Game;
            if (game != null)         
            {               
                this.CoverType = game.CoverType;
                this.CoverBackground = game.IconBackground;
                if (CoverBackground != null)
                {
                    // Assumes the game's background is a SolidColorBrush, the same cast Save and
                    // CanSave use.
                    _originalCoverBackground = ((SolidColorBrush)CoverBackground).Color;
                }
                else
                {
                    _originalCoverBackground = Colors.Black;
                }

                GameCoverBackgroundConfig config = await GameCoverBackgroundConfig.GetConfigAsync();
                // The background counts as custom when the config holds an entry for this game's
                // OriginName.
                this.IsCustomCoverBackground = (config.GetGameBackground(game.OriginName) != null);

                // Example: CoverName "abc" gives "<CustomGameCoverDirectory>\abc.png"; the default
                // path is built the same way.
                _customGameCoverPath = string.Format(@"{0}\{1}.png", ConstantResource.CustomGameCoverDirectory, game.CoverName);

                _defaultGameCoverPath = string.Format(@"{0}\{1}.png", ConstantResource.DefaultGameCoverDirectory, game.CoverName);
                // The VR product lookup runs only when the default file is missing and a launcher
                // is known. The replacement path is checked for existence again below.
                if (!File.Exists(_defaultGameCoverPath) && !string.IsNullOrEmpty(game.LaunchExe))
                {
                    VRProductWrapper product = VRService.Default.GetProductByLauncher(game.LaunchExe);

                    if (product != null)
                    {
                        _defaultGameCoverPath = product.CoverPath;
                    }
                }

                // Each file check runs on a worker thread, and the thumbnail is only loaded when
                // the file for the current cover type exists.
                if (CoverType == GameCoverType.DefaultCover && await Task<bool>.Run(() =>
                {
                    return File.Exists(_defaultGameCoverPath);
                }))
                {
                    BitmapSource bitmap = await Task.Run(() =>
                    {
                        return ImageHelper.CreateThumbnail(_defaultGameCoverPath, 496, 280, BitmapCacheOption.OnLoad, BitmapCreateOptions.None);
                    });                  
                    this.CoverSource = bitmap;
                }
                else if (CoverType == GameCoverType.CustomCover && await Task<bool>.Run(() =>
                {
                    return File.Exists(_customGameCoverPath);
                }))
                {
                    BitmapSource bitmap = await Task.Run(() =>
                    {
                        return ImageHelper.CreateThumbnail(_customGameCoverPath, 496, 280, BitmapCacheOption.OnLoad, BitmapCreateOptions.None);
                    });
                    this.CoverSource = bitmap;
                }
                else
                {
                    // Used for icon mode, and also when the expected cover file is missing;
                    // CoverType itself is left unchanged.
                    this.CoverSource = game.IconSource;
                }

                // Only icon mode derives its palette from the icon; other modes fall back to the
                // defaults below.
                if (CoverType == GameCoverType.Icon && game.IconSource!=null)
                {            
                    this.PaletteColors = CreatePaletteColors(game.IconSource);
                }
            }

            if(PaletteColors == null || !PaletteColors.Any())
            {
                this.PaletteColors = GetDefaultPaletteColors();
            }

            // Setters only raise when a value changes, so both commands are refreshed explicitly
            // now that Game has been read.
            RaiseResetToDefaultCommandCanExecute();
            RaiseChangeCoverArtCommandCanExecute();
        }

        public void OnViewUnload()
        {
        }

        private void OnCropCoverViewModelClosed(object sender, CropCoverArtCloseEventArgs e)
        {
            VMCropCoverArt vm = sender as VMCropCoverArt;
            if (vm == null)
            {
                return;
            }
            // Detaching here means each opening attaches one handler and a later close of the same
            // instance does not call back twice.
            vm.Closed -= OnCropCoverViewModelClosed;

            if (e.IsCroped)
            {
                // Only a completed crop changes the cover; a cancelled crop leaves everything as
                // it was.
                ChangeCustomCover(e.CropedImage);
            }
        }

        /// <summary>
        /// Returns an already completed task when no path is known; otherwise the existence check
        /// and delete run on a worker thread.
        /// </summary>
        private Task DeleteCustomCoverFileAsync()
        {
            if (string.IsNullOrEmpty(_customGameCoverPath))
            {
                return Task.FromResult<object>(null);
            }
            return Task.Run(() =>
            {
                if (File.Exists(_customGameCoverPath))
                {
                    File.Delete(_customGameCoverPath);
                }
            });
        }

        /// <summary>
        /// The setters refresh both commands, and IsCustomCoverChanged makes Save write the PNG.
        /// </summary>
        private void ChangeCustomCover(BitmapSource customCover)
        {
            CoverType = GameCoverType.CustomCover;
            CoverSource = customCover;
            IsCustomCoverChanged = true;
        }

        /// <summary>
        /// Shared by Cancel and Save to remove this view model's modal window.
        /// </summary>
        private void Close()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        /// <summary>
        /// Starts from the seven default colors and overwrites them in order with non-white,
        /// non-black colors from a 16-color palette of the image. Example: palette white, red,
        /// black, blue gives red and blue in slots 0 and 1, with defaults in slots 2 to 6.
        /// </summary>
        private Color[] CreatePaletteColors(BitmapSource gameExeIcon)
        {
            Color[] paletteColors = GetDefaultPaletteColors();
            var iconPalette = new BitmapPalette(gameExeIcon, 16);
            int count = 0;
            foreach (var c in iconPalette.Colors)
            {
                if (count >= paletteColors.Length)
                {
                    break;
                }

                if (c != Colors.White && c != Colors.Black)
                {
                    paletteColors[count] = c;
                    count++;
                }
            }

            return paletteColors;
        }

        /// <summary>
        /// A new array is built on each call, so CreatePaletteColors can overwrite slots without
        /// changing later defaults.
        /// </summary>
        private Color[] GetDefaultPaletteColors()
        {
            return new Color[]
            {
                HexToColor("4a5f6c"),
                HexToColor("fbb35f"),
                HexToColor("e84416"),
                HexToColor("230d0f"),
                HexToColor("7b8492"),
                HexToColor("31373c"),
                HexToColor("fceb65"),
            };
        }

        /// <summary>
        /// Parses the six hex digits as an integer and keeps only R, G and B, forcing alpha to 255
        /// because the parsed value has a zero alpha byte. Example: "fbb35f" gives R 251, G 179, B
        /// 95.
        /// </summary>
        private Color HexToColor(string value)
        {
            System.Drawing.Color c = System.Drawing.Color.FromArgb(Convert.ToInt32(value, 16));
            return Color.FromArgb(255, c.R, c.G, c.B);
        }
    }
}
