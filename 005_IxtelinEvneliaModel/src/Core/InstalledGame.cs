/*
 * Describes a game found installed on the machine. It holds the display name, working directory,
 * full path, original path, icon (both as a path string and as a loaded image) and a parameter
 * string. Every setter compares with the current value and raises a change notification only on a
 * real change, so assigning the same value again causes no binding update. The class adds no
 * identity rules or derived values; it only stores what callers assign.
 */
using System.Windows.Media.Imaging;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class InstalledGame : ObservableObject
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
        
        public const string IconSourcePropertyName = "IconSource";
        private BitmapSource _iconSource;
        /// <summary>
        /// A plain stored image: unlike Game.IconSource, assigning it builds no blurred copy.
        /// </summary>
        public BitmapSource IconSource
        {
            get { return _iconSource; }
            set
            {
                if (_iconSource != value)
                {
                    _iconSource = value;
                    RaisePropertyChanged(IconSourcePropertyName);
                }
            }
        }

        public const string IconPropertyName = "Icon";
        private string _icon = string.Empty;
        public string Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(IconPropertyName);
                }
            }
        }
      
        public const string OriginalPathPropertyName = "OriginalPath";
        private string _originalPath = string.Empty;
        public string OriginalPath
        {
            get { return _originalPath; }
            set
            {
                if (_originalPath != value)
                {
                    _originalPath = value;
                    RaisePropertyChanged(OriginalPathPropertyName);
                }
            }
        }

        public const string ParamPropertyName = "Param";
        /// <summary>
        /// Unlike the other strings, Param starts as null rather than empty, so callers must allow
        /// for null before using it.
        /// </summary>
        private string _param;
        public string Param
        {
            get { return _param; }
            set
            {
                if (_param != value)
                {
                    _param = value;
                    RaisePropertyChanged(ParamPropertyName);
                }
            }
        }
    }
}
