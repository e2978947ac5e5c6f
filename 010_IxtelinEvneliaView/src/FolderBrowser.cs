using System.Windows.Forms;

namespace Ixtelin.Evnelia.View
{
    /// <summary>
    /// The folder picker for systems without the Vista file dialogs (SaveGameLocationSettingView, EditImageView):
    /// the WinForms folder browser, starting at InitialDirectory unless that is a shell name ("::{...}").
    /// It lists folders only, so IncludeFiles is kept for the callers but not honoured; .NET 4.8 needs Windows 7,
    /// where the callers take the Vista dialog instead.
    /// </summary>
    public class FolderBrowser
    {
        public bool IncludeFiles { get; set; }

        public string InitialDirectory { get; set; }

        public string Description { get; set; }

        public string SelectedPath { get; private set; }

        public bool ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description ?? string.Empty, ShowNewFolderButton = false })
            {
                if (!string.IsNullOrEmpty(InitialDirectory) && !InitialDirectory.StartsWith("::"))
                {
                    dialog.SelectedPath = InitialDirectory;
                }
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
