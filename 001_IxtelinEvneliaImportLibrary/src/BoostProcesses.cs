namespace Ixtelin.Evnelia.ImportLibrary
{
    public class BoostProcesses : BoostObject
    {
        /// <summary>
        /// Gets or Sets the process name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the process description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets the process file path.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or Sets the process id.
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// Gets or Sets the process parent id.
        /// </summary>
        public int ParentPid { get; set; }

        /// <summary>
        /// Gets or Sets the process cpu usage.
        /// </summary>
        public double CpuUsage { get; set; }

        /// <summary>
        /// Gets or Sets the process memory usage.
        /// </summary>
        public double MemUsage { get; set; }

        /// <summary>
        /// Gets or Sets whether in black list.
        /// </summary>
        public bool BlackList { get; set; }

        public BoostProcesses()
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.FilePath = string.Empty;
        }
    }
}
