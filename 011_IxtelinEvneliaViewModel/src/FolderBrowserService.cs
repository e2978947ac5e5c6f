using Microsoft.WindowsAPICodePack.Dialogs;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The folder the user picked; SelectedPath is the folder given to the dialog when the user cancelled.
    /// </summary>
    public class FolderDialogResult
    {
        public FolderDialogResult(bool isValid, string selectedPath)
        {
            IsValid = isValid;
            SelectedPath = selectedPath;
        }

        public bool IsValid { get; private set; }

        public string SelectedPath { get; private set; }
    }

    /// <summary>
    /// Asks the user for a folder, starting in the given one.
    /// </summary>
    public static class FolderBrowserService
    {
        public static FolderDialogResult ShowFolderDialog(string selectedPath)
        {
            using (var dialog = new CommonOpenFileDialog { IsFolderPicker = true, InitialDirectory = selectedPath })
            {
                if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return new FolderDialogResult(false, selectedPath);
                }
                return new FolderDialogResult(true, dialog.FileName);
            }
        }
    }
}
