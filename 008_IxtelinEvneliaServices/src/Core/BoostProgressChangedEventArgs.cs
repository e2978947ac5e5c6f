using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model;
using System.IO.Pipes;
using System.Management;

namespace Ixtelin.Evnelia.Services.Core
{
    public class BoostProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The current progress percentage.
        /// </summary>
        public int MainProgress { get; private set; }

        /// <summary>
        /// The current free RAM (MB)
        /// </summary>
        public int FreedRAM { get; private set; }

        /// <summary>
        /// The current optimized processes count.
        /// </summary>
        public int CurrentOptimizedProcessesCount { get; private set; }

        /// <summary>
        /// The total optimized processes count.
        /// </summary>
        public int TotalOptimizedProcessesCount { get; set; }

        /// <summary>
        /// CurrentOptimizedProcessesCount / TotalOptimizedProcessesCount * 100 percentage.
        /// </summary>
        public int FreeRAMProgress { get; private set; }

        /// <summary>
        /// The suspended processes count.
        /// </summary>
        public int SuspendedProcessesCount { get; private set; }

        /// <summary>
        /// The total suspened processes count.
        /// </summary>
        public int TotalSuspendedProcessesCount { get; private set; }

        /// <summary>
        /// SuspendedProcessesCount / TotalSuspendedProcessesCount * 100 percentage.
        /// </summary>
        public int SuspendProcessesProgress { get; private set; }

        /// <summary>
        /// The optimization boost engine progress changed event arguments constructor.
        /// </summary>
        public BoostProgressChangedEventArgs(int mainProgress, int currentFreedRAM, int currentOptimizedProcessesCount, 
            int totalOptimizedProcessesCount, int currentSuspendedProcessesCount, int totalSuspendedProcessesCount)
        {
            MainProgress = mainProgress;
            FreedRAM = currentFreedRAM;
            CurrentOptimizedProcessesCount = currentOptimizedProcessesCount;
            TotalOptimizedProcessesCount = totalOptimizedProcessesCount;

            SuspendedProcessesCount = currentSuspendedProcessesCount;
            TotalSuspendedProcessesCount = totalSuspendedProcessesCount;

            SuspendProcessesProgress = totalSuspendedProcessesCount == 0 ? 100 : (int)(((double)currentSuspendedProcessesCount / (double)totalSuspendedProcessesCount) * 100);
            FreeRAMProgress = totalOptimizedProcessesCount == 0 ? 100 : (int)(((double)currentOptimizedProcessesCount / (double)totalOptimizedProcessesCount) * 100);
        }
    }

}
