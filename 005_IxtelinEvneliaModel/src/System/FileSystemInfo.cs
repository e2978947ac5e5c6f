/*
 * An observable record of one file-system entry (full name, name, working path, icon and kind) for
 * data binding. Every setter compares the new value with the stored one. It calls
 * RaisePropertyChanged with the matching name constant only when the value differs, so listeners
 * hear once per real change. Strings start empty, the icon starts null and the kind starts as
 * Directory.
 */
using System.Windows.Media.Imaging;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.System
{
    public class FileSystemInfo : ObservableObject
    {
        #region Constructors

        public FileSystemInfo()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// These constants are the names passed to RaisePropertyChanged. Each must match its
        /// property's name exactly, or listeners keyed on that name will miss the change.
        /// </summary>
        public const string FullNamePropertyName = "FullName";
        private string _fullName = string.Empty;
        public string FullName
        {
            get { return _fullName; }

            set
            {
                // Strings compare by value, so assigning an equal string raises nothing.
                if (_fullName != value)
                {
                    _fullName = value;
                    RaisePropertyChanged(FullNamePropertyName);
                }
            }
        }

        public const string NamePropertyName = "Name";
        private string _Name = string.Empty;
        public string Name
        {
            get { return _Name; }

            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

        public const string WorkPathPropertyName = "WorkPath";
        private string _workPath = string.Empty;
        public string WorkPath
        {
            get { return _workPath; }

            set
            {
                if (_workPath != value)
                {
                    _workPath = value;
                    RaisePropertyChanged(WorkPathPropertyName);
                }
            }
        }

        public const string IconSourcePropertyName = "IconSource";

        private BitmapSource _iconSource;

        public BitmapSource IconSource
        {
            get { return _iconSource; }

            set
            {
                // Assigning the same object again, or null while already null, raises no
                // notification.
                if (_iconSource != value)
                {
                    _iconSource = value;

                    RaisePropertyChanged(IconSourcePropertyName);
                }
            }
        }

        public const string FileSystemTypePropertyName = "FileSystemType";
        /// <summary>
        /// A new entry reads as a folder until FileSystemType is set.
        /// </summary>
        private FileSystemType _fileSystemType = FileSystemType.Directory;

        public FileSystemType FileSystemType
        {
            get { return _fileSystemType; }

            set
            {
                if (_fileSystemType != value)
                {
                    _fileSystemType = value;
                    RaisePropertyChanged(FileSystemTypePropertyName);
                }
            }
        }

        #endregion Properties
    }
}
