/*
 * Serves as the base for one file shared to an external site, holding its path, title, description
 * and upload progress for WPF binding. Name and the byte and percentage properties raise change
 * notification only when their value changes. FullPath, Title, Description and ErrorMessage are
 * plain auto-properties that notify nothing, so bindings to them do not refresh after the first
 * read. Setting TotalBytes also updates ProgressTotalBytes, which never drops below 1, so a
 * progress maximum built on it stays positive.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Community
{
    public abstract class ShareFileInfoBase : ObservableObject
    {
        public string FullPath { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public const string NamePropertyName = "Name";

        private string _name = string.Empty;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

        public const string TransferredBytesPropertyName = "TransferredBytes";

        private long _transferredBytes = default(long);

        public long TransferredBytes
        {
            get
            {
                return _transferredBytes;
            }
            set
            {
                if (_transferredBytes != value)
                {
                    _transferredBytes = value;
                    RaisePropertyChanged(TransferredBytesPropertyName);
                }
            }
        }

        public const string TotalBytesPropertyName = "TotalBytes";

        private long _totalBytes = default(long);

        public long TotalBytes
        {
            get
            {
                return _totalBytes;
            }
            set
            {
                if (_totalBytes != value)
                {
                    _totalBytes = value;
                    RaisePropertyChanged(TotalBytesPropertyName);

                    // For example, TotalBytes = 0 or -5 sets ProgressTotalBytes to 1, while 2048
                    // sets it to 2048. TransferredBytes is not clamped against either value.
                    if (_totalBytes > 0)
                    {
                        ProgressTotalBytes = _totalBytes;
                    }
                    else
                    {
                        ProgressTotalBytes = 1;
                    }
                }
            }
        }


        public const string ProgressTotalBytesPropertyName = "ProgressTotalBytes";

        /// <summary>
        /// Starts at 1, matching what a TotalBytes of zero would produce.
        /// </summary>
        private long _progressTotalBytes = 1;

        public long ProgressTotalBytes
        {
            get
            {
                return _progressTotalBytes;
            }
            set
            {
                if (_progressTotalBytes != value)
                {
                    _progressTotalBytes = value;
                    RaisePropertyChanged(ProgressTotalBytesPropertyName);
                }
            }
        }


        public const string TransfrePercentagePropertyName = "TransfrePercentage";

        private int _transferPercentage = default(int);

        /// <summary>
        /// Stored as given. Nothing here derives it from the byte counts or keeps it within 0 to
        /// 100.
        /// </summary>
        public int TransfrePercentage
        {
            get
            {
                return _transferPercentage;
            }
            set
            {
                if (_transferPercentage != value)
                {
                    _transferPercentage = value;
                    RaisePropertyChanged(TransfrePercentagePropertyName);
                }
            }
        }


        public string ErrorMessage { get; set; }
    }
}
