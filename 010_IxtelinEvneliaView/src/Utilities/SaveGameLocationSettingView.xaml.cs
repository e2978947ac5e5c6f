/*
 * Code-behind for the save-location settings view. It exposes a command that opens a folder picker
 * and writes the chosen location into the GameSavePathInfo passed as its parameter. On load, it
 * moves focus to whichever add-location button is visible. Text edits ask the view model to
 * refresh command availability.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Ixtelin.Evnelia.Model.Utilities;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.BigData;
    using Ixtelin.Evnelia.Services.WindowsSystem;
    using Ixtelin.Evnelia.Toolkit.Controls;
    using Ixtelin.Evnelia.ViewModel.Utilities;
    using Ixtelin.WPF.Library.MVVM.Command;

    public partial class SaveGameLocationSettingView
    {
        public ICommand SelectSaveGameLocationCommand { get; private set; }

        public SaveGameLocationSettingView()
        {
            // InitCommands runs after InitializeComponent and before Loaded. A binding made at
            // load time would see a null command if the order changed.
            this.InitializeComponent();
            this.InitCommands();
            this.Loaded += this.OnSaveGameLocationSettingViewLoaded;
        }

        private void OnSaveGameLocationSettingViewLoaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the first add button only if it is visible, then to the second. If
            // neither is visible, focus does not move.
            if (this.AddSaveLocationButton1.IsVisible)
            {
                NavigationProxy.Navigate(this.AddSaveLocationButton1, true);
            }
            else if (this.AddSaveLocationButton2.IsVisible)
            {
                NavigationProxy.Navigate(this.AddSaveLocationButton2, true);
            }
        }

        private void InitCommands()
        {
            this.SelectSaveGameLocationCommand = new RelayCommand<GameSavePathInfo>(this.SelectSaveGameLocation);
        }

        /// <summary>
        /// A null parameter does nothing. The path is left empty when the dialog is cancelled, so
        /// neither branch below matches and pathInfo is unchanged.
        /// </summary>
        private void SelectSaveGameLocation(GameSavePathInfo pathInfo)
        {
            if (pathInfo == null)
            {
                return;
            }

            var fullPath = string.Empty;
            // The common open-file dialog is used in folder-picker mode where the platform
            // supports it. Otherwise, FolderBrowser is the fallback.
            if (CommonFileDialog.IsPlatformSupported)
            {
                using (var dlg = new CommonOpenFileDialog
                              {
                                  InitialDirectory = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}",
                                  IsFolderPicker = true,
                                  ShowHiddenItems = true,
                                  Title = UtilityHelper.GetStringResources("SaveGame_LocationSettingSelectLocationTip")
                              })
                {
                    var dlgResult = dlg.ShowDialog();
                    if (dlgResult == CommonFileDialogResult.Ok)
                    {
                        fullPath = dlg.FileName;
                    }
                }
            }
            else
            {
                // IncludeFiles lets this fallback return a file path, which the File.Exists branch
                // below splits into folder and name.
                var dlg = new FolderBrowser
                              {
                                  IncludeFiles = true,
                                  InitialDirectory = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}",
                                  Description = UtilityHelper.GetStringResources("SaveGame_LocationSettingSelectLocationTip")
                              };

                if (dlg.ShowDialog())
                {
                    fullPath = dlg.SelectedPath;
                }
            }

            // A picked file, such as "D:\Game\save.dat", sets FullPath to "D:\Game" and
            // DefinedFiles to "save.dat". A picked folder clears DefinedFiles.
            if (File.Exists(fullPath))
            {
                var file = new FileInfo(fullPath);

                pathInfo.FullPath = file.Directory.FullName;
                pathInfo.DefinedFiles = file.Name;
            }
            else if (Directory.Exists(fullPath))
            {
                pathInfo.FullPath = fullPath;
                pathInfo.DefinedFiles = string.Empty;
            }
        }

        private void OnSaveLocationTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Edits can change whether the view model's commands may run, so their CanExecute
            // state is raised again.
            this.TryVM(vm => { vm.RaiseUpdateCanExecute(); });
        }

        private void TryVM(Action<VMSaveGameLocationSetting> callback)
        {
            // When DataContext is not a VMSaveGameLocationSetting, the callback is skipped
            // silently.
            var vm = this.DataContext as VMSaveGameLocationSetting;
            if (vm != null)
            {
                callback(vm);
            }
        }
    }
}
