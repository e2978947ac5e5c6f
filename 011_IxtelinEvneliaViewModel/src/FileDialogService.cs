using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The file the user picked in an open or save dialog. Stream opens the file on first use (read for an open
    /// dialog, created for a save dialog); the caller closes it.
    /// </summary>
    public class FileDialogResult
    {
        private readonly Func<Stream> _openStream;
        private Stream _stream;

        public FileDialogResult(bool isValid, string fileName, Func<Stream> openStream)
        {
            IsValid = isValid;
            FileName = fileName;
            _openStream = openStream;
        }

        public bool IsValid { get; private set; }

        public string FileName { get; private set; }

        public Stream Stream
        {
            get
            {
                if (_stream == null && _openStream != null)
                {
                    _stream = _openStream();
                }
                return _stream;
            }
        }
    }

    /// <summary>
    /// Asks the user for a file to open or to save, over the main window.
    /// </summary>
    public static class FileDialogService
    {
        /// <param name="filter">Filter in the "Name|*.a;*.b" form.</param>
        /// <param name="defaultExt">Extension added to a name typed without one ("*.png", ".png" or "png").</param>
        /// <param name="initialDirectory">Folder the dialog opens in.</param>
        public static FileDialogResult ShowOpenFileDialog(string filter, string defaultExt, string initialDirectory)
        {
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                DefaultExt = ToExtension(defaultExt),
                InitialDirectory = initialDirectory,
                CheckFileExists = true
            };
            if (!ShowDialog(dialog))
            {
                return new FileDialogResult(false, null, null);
            }

            string fileName = dialog.FileName;
            return new FileDialogResult(true, fileName, () => File.OpenRead(fileName));
        }

        public static FileDialogResult ShowSaveFileDialog(string fileName, string filter, string defaultExt, string initialDirectory)
        {
            var dialog = new SaveFileDialog
            {
                FileName = fileName,
                Filter = filter,
                DefaultExt = ToExtension(defaultExt),
                AddExtension = true,
                InitialDirectory = initialDirectory,
                OverwritePrompt = true
            };
            if (!ShowDialog(dialog))
            {
                return new FileDialogResult(false, null, null);
            }

            string savePath = dialog.FileName;
            return new FileDialogResult(true, savePath, () => File.Create(savePath));
        }

        private static string ToExtension(string defaultExt)
        {
            return defaultExt == null ? null : defaultExt.TrimStart('*', '.');
        }

        private static bool ShowDialog(FileDialog dialog)
        {
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            bool? result = owner != null && owner.IsVisible ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            return result == true;
        }
    }
}
