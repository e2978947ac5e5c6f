/*
 * Holds the outcome of one defragmentation run for display in the interface. The start time,
 * completion time, elapsed time, file count and before/after fragmentation figures are all kept as
 * preformatted strings. Each setter raises a change notification only when the value actually
 * differs. The per-file details live in an observable list of FragmentFile entries. The derived
 * HasFragmentsFiles flag has no setter; it is announced by listening to that list's changes.
 */
using System.Collections.ObjectModel;
using Ixtelin.WPF.Library;
using System.Windows;

namespace Ixtelin.Evnelia.Model.Core
{
    public class DefragResult : ObservableObject
    {
        /// <summary>
        /// Each property has a public name constant, so code that raises or listens for
        /// notifications uses the same string the setter passes to RaisePropertyChanged.
        /// </summary>
        public const string StartAtPropertyName = "StartAt";
        private string _startAt;
        public string StartAt
        {
            get { return _startAt; }
            set
            {
                // String != compares by value, so assigning an equal string raises no
                // notification, while going from null to an empty string still counts as a change.
                if (_startAt != value)
                {
                    _startAt = value;
                    RaisePropertyChanged(StartAtPropertyName);
                }
            }
        }

        public const string CompleteAtPropertyName = "CompleteAt";
        private string _completeAt;
        public string CompleteAt
        {
            get { return _completeAt; }
            set
            {
                if (_completeAt != value)
                {
                    _completeAt = value;
                    RaisePropertyChanged(CompleteAtPropertyName);
                }
            }
        }
        public const string ElapsedTimePropertyName = "ElapsedTime";
        private string _elapsedTime;
        public string ElapsedTime
        {
            get { return _elapsedTime; }
            set
            {
                if (_elapsedTime != value)
                {
                    _elapsedTime = value;
                    RaisePropertyChanged(ElapsedTimePropertyName);
                }
            }
        }

        public const string TotalFilesPropertyName = "TotalFiles";
        private string _totalFiles;
        public string TotalFiles
        {
            get { return _totalFiles; }
            set
            {
                if (_totalFiles != value)
                {
                    _totalFiles = value;
                    RaisePropertyChanged(TotalFilesPropertyName);
                }
            }
        }

        public const string FragmentBeforePropertyName = "FragmentBefore";
        private string _fragmentBefore;
        public string FragmentBefore
        {
            get { return _fragmentBefore; }
            set
            {
                if (_fragmentBefore != value)
                {
                    _fragmentBefore = value;
                    RaisePropertyChanged(FragmentBeforePropertyName);
                }
            }
        }

        public const string FragmentAfterPropertyName = "FragmentAfter";
        private string _fragmentAfter;
        public string FragmentAfter
        {
            get { return _fragmentAfter; }
            set
            {
                if (_fragmentAfter != value)
                {
                    _fragmentAfter = value;
                    RaisePropertyChanged(FragmentAfterPropertyName);
                }
            }
        }

        /// <summary>
        /// Filled entry by entry by callers. Adding, removing or clearing entries raises the
        /// HasFragmentsFiles notification through the handler wired up in the constructor.
        /// </summary>
        public ObservableCollection<FragmentFile> FragmentFiles { get; set; }

        public const string HasFragmentsFilesPropertyName = "HasFragmentsFiles";
        /// <summary>
        /// Computed from Count on every read, with no backing field. Bindings learn that it changed
        /// only from the CollectionChanged handler.
        /// </summary>
        public bool HasFragmentsFiles
        {
            get { return FragmentFiles.Count > 0; }
        }

        public DefragResult()
        {
            FragmentFiles = new ObservableCollection<FragmentFile>();
            // The anonymous delegate ignores the event arguments, so every kind of change
            // re-announces the flag, even when Count stays above zero.
            FragmentFiles.CollectionChanged += delegate { RaisePropertyChanged(HasFragmentsFilesPropertyName); };
        }
    }
}
