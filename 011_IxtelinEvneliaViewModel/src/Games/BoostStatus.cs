/*
 * Holds the progress figures and overall state of a boost run as bindable properties. Every setter
 * compares the incoming value with the stored one and returns early when they match. Otherwise it
 * stores the value and raises a change notification carrying the matching name constant, so
 * listeners hear only real changes.
 */
using Ixtelin.VR.Commons;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class BoostStatus : ObservableObject
    {
        /// <summary>
        /// Each public name constant equals its property's name, so handlers can compare an event's
        /// property name against the constant instead of a literal string.
        /// </summary>
        public const string MainProgressPropertyName = "MainProgress";
        private int _mainProgress;

        public const string FreeRAMProgressPropertyName = "FreeRAMProgress";
        private int _freeRAMProgress;

        public const string SuspendProcessesProgressPropertyName = "SuspendProcessesProgress";
        private int _suspendProcessesProgress;

        public const string FreedRAMPropertyName = "FreedRAM";
        private int _freedRAM;

        public const string SuspendedProcessesCountPropertyName = "SuspendedProcessesCount";
        private int _suspendedProcessesCount;

        public const string StatusPropertyName = "Status";
        private BoostStatuses _status;

        public int MainProgress
        {
            get
            {
                return _mainProgress;
            }
            set
            {
                // Equal values return before the notification, so writing the same progress number
                // twice, for example 40 then 40, raises one event rather than two.
                if (_mainProgress == value)
                {
                    return;
                }

                // The field is assigned before the notification is raised, so a handler that reads
                // the property back sees the new value, not the old one.
                _mainProgress = value;
                RaisePropertyChanged(MainProgressPropertyName);
            }
        }

        public int FreeRAMProgress
        {
            get
            {
                return _freeRAMProgress;
            }
            set
            {
                if (_freeRAMProgress == value)
                {
                    return;
                }

                _freeRAMProgress = value;
                RaisePropertyChanged(FreeRAMProgressPropertyName);
            }
        }

        public int SuspendProcessesProgress
        {
            get
            {
                return _suspendProcessesProgress;
            }
            set
            {
                if (_suspendProcessesProgress == value)
                {
                    return;
                }

                _suspendProcessesProgress = value;
                RaisePropertyChanged(SuspendProcessesProgressPropertyName);
            }
        }

        public int FreedRAM
        {
            get
            {
                return _freedRAM;
            }
            set
            {
                if (_freedRAM == value)
                {
                    return;
                }

                _freedRAM = value;
                RaisePropertyChanged(FreedRAMPropertyName);
            }
        }

        public int SuspendedProcessesCount
        {
            get
            {
                return _suspendedProcessesCount;
            }
            set
            {
                if (_suspendedProcessesCount == value)
                {
                    return;
                }

                _suspendedProcessesCount = value;
                RaisePropertyChanged(SuspendedProcessesCountPropertyName);
            }
        }

        /// <summary>
        /// The setter compares BoostStatuses enum values, so reassigning the current state is
        /// silent, just like the integer properties.
        /// </summary>
        public BoostStatuses Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                RaisePropertyChanged(StatusPropertyName);
            }
        }
    }
}
