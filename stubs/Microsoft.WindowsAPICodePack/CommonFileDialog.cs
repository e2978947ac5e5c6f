// Stand-in for the Windows API Code Pack's common file dialogs (Microsoft.WindowsAPICodePack.Dialogs): an open-file
// dialog that picks a file (WPF OpenFileDialog) or a folder (WinForms FolderBrowserDialog).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = new Collection<string>((extensionList ?? string.Empty)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim().TrimStart('*').TrimStart('.')).ToList());
        }

        public string DisplayName { get; set; }
        public Collection<string> Extensions { get; private set; }

        /// <summary>The filter in the "Name|*.a;*.b" form of the framework dialogs.</summary>
        internal string ToFilterString()
        {
            string patterns = Extensions.Count == 0 ? "*.*" : string.Join(";", Extensions.Select(e => "*." + e));
            return DisplayName + "|" + patterns;
        }
    }

    public class CommonFileDialogFilterCollection : Collection<CommonFileDialogFilter>
    {
    }

    public abstract class CommonFileDialog : IDisposable
    {
        /// <summary>The dialogs need Windows Vista or later.</summary>
        public static bool IsPlatformSupported
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        protected CommonFileDialog()
        {
            Filters = new CommonFileDialogFilterCollection();
        }

        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        /// <summary>
        /// Nothing in this stub reads this, so hidden items are never forced into view, unlike the
        /// Code Pack, whose dialog shows them when it is true.
        /// </summary>
        public bool ShowHiddenItems { get; set; }
        public CommonFileDialogFilterCollection Filters { get; private set; }
        public string FileName { get; protected set; }

        public abstract CommonFileDialogResult ShowDialog();

        /// <summary>InitialDirectory when it is a folder on disk (shell names such as "::{GUID}" are left out).</summary>
        protected string ExistingInitialDirectory
        {
            get { return !string.IsNullOrEmpty(InitialDirectory) && Directory.Exists(InitialDirectory) ? InitialDirectory : null; }
        }

        /// <summary>
        /// Does nothing in this stub, which holds no native dialog, while the Code Pack's Dispose
        /// releases the native dialog it wraps.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public override CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                // Folders come from the WinForms tree browser here, which shows Title as text
                // above the tree rather than as the window caption of the Code Pack's shell folder
                // picker.
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = Title ?? string.Empty, SelectedPath = ExistingInitialDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            var fileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Title ?? string.Empty,
                InitialDirectory = ExistingInitialDirectory ?? string.Empty,
                Filter = string.Join("|", Filters.Select(f => f.ToFilterString())),
                CheckFileExists = true
            };
            if (fileDialog.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
