/*
 * Abstract base for a captured media file shown in the interface. It holds the file's name, full
 * path, creation time, directory name and directory path, plus a preview given either as a loaded
 * image or as a source string. It only stores these values, and each setter raises a change
 * notification when the new value differs. Nothing here keeps the name, path and directory fields
 * consistent with one another, so callers must set each of them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Community
{
    public abstract class MediaFileInfo : ObservableObject
    {
        public const string NamePropertyName = "Name";
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

        public const string FullPathPropertyName = "FullPath";
        private string _fullPath = string.Empty;
        public string FullPath
        {
            get { return _fullPath; }
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    RaisePropertyChanged(FullPathPropertyName);
                }
            }
        }

        public const string CreationTimePropertyName = "CreationTime";
        private DateTime _creationTime;
        /// <summary>
        /// Until it is set, an entry's CreationTime reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreationTime
        {
            get { return _creationTime; }
            set
            {
                if (_creationTime != value)
                {
                    _creationTime = value;
                    RaisePropertyChanged(CreationTimePropertyName);
                }
            }
        }

        public const string PreviewImageSourcePropertyName = "PreviewImageSource";
        /// <summary>
        /// Two preview forms coexist: this one holds an image that has already been created, while
        /// PreviewUriSource holds a string. Setting one does not update the other.
        /// </summary>
        private ImageSource _previewImageSource;
        public ImageSource PreviewImageSource
        {
            get { return _previewImageSource; }
            set
            {
                if (_previewImageSource != value)
                {
                    _previewImageSource = value;
                    RaisePropertyChanged(PreviewImageSourcePropertyName);
                }
            }
        }

        public const string DirectoryNamePropertyName = "DirectoryName";
        private string _directoryName = string.Empty;
        public string DirectoryName
        {
            get { return _directoryName; }
            set
            {
                if (_directoryName != value)
                {
                    _directoryName = value;
                    RaisePropertyChanged(DirectoryNamePropertyName);
                }
            }
        }

        public const string DirectoryPathPropertyName = "DirectoryPath";
        /// <summary>
        /// DirectoryPath and PreviewUriSource start as null, whereas the other strings in this
        /// class start empty.
        /// </summary>
        private string _directoryPath;
        public string DirectoryPath
        {
            get { return _directoryPath; }
            set
            {
                if (_directoryPath != value)
                {
                    _directoryPath = value;
                    RaisePropertyChanged(DirectoryPathPropertyName);
                }
            }
        }

        public const string PreviewUriSourcePropertyName = "PreviewUriSource";
        private String _previewUriSource;
        public String PreviewUriSource
        {
            get { return _previewUriSource; }
            set
            {
                if (_previewUriSource != value)
                {
                    _previewUriSource = value;
                    RaisePropertyChanged(PreviewUriSourcePropertyName);
                }
            }
        }
    }
}
