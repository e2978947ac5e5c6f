/*
 * Describes one fragmented file within a defragmentation result: its name, its total size and the
 * size of its fragments, all kept as display strings. Each setter stores the value and raises a
 * change notification only when the new string differs from the old one.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class FragmentFile : ObservableObject
    {
        public const string FileNamePropertyName = "FileName";
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    RaisePropertyChanged(FileNamePropertyName);
                }
            }
        }

        /// <summary>
        /// Sizes are held as text rather than numbers, so any units and formatting come from
        /// whoever fills them in, and no arithmetic is done on them here.
        /// </summary>
        public const string FileSizePropertyName = "FileSize";
        private string _fileSize;
        public string FileSize
        {
            get { return _fileSize; }
            set
            {
                if (_fileSize != value)
                {
                    _fileSize = value;
                    RaisePropertyChanged(FileSizePropertyName);
                }
            }
        }

        public const string FragmentsSizePropertyName = "FragmentsSize";
        private string _fragmentsSize;
        public string FragmentsSize
        {
            get { return _fragmentsSize; }
            set
            {
                if (_fragmentsSize != value)
                {
                    _fragmentsSize = value;
                    RaisePropertyChanged(FragmentsSizePropertyName);
                }
            }
        }
    }
}
