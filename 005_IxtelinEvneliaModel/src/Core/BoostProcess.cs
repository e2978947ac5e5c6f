/*
 * Holds one process's file path, process id, parent process id, CPU use, memory use and a
 * blacklist flag as bindable properties. Each setter stores the new value and raises a change
 * notification through the base class only when the value differs, so assigning the same value
 * again produces no notification.
 */
namespace Ixtelin.Evnelia.Model.Core
{
	public class BoostProcess : BoostObject
	{
		/// <summary>
		/// Each name constant equals the literal passed to RaisePropertyChanged in its setter, so a
		/// rename must update both.
		/// </summary>
		public const string FilePathPropertyName = "FilePath";

		private string _filePath = string.Empty;

		public const string PidPropertyName = "Pid";

		private int _pid;

		public const string ParentPidPropertyName = "ParentPid";

		private int _parentPid;

		public const string CpuUsagePropertyName = "CpuUsage";

		private double _cpuUsage;

		public const string MemUsagePropertyName = "MemUsage";

		private double _memUsage;

		public const string BlackListPropertyName = "BlackList";

		private bool _blackList;

		public string FilePath
		{
			get
			{
				return this._filePath;
			}
			set
			{
				if (this._filePath != value)
				{
					this._filePath = value;
					base.RaisePropertyChanged("FilePath");
				}
			}
		}

		public int Pid
		{
			get
			{
				return this._pid;
			}
			set
			{
				if (this._pid != value)
				{
					this._pid = value;
					base.RaisePropertyChanged("Pid");
				}
			}
		}

		public int ParentPid
		{
			get
			{
				return this._parentPid;
			}
			set
			{
				if (this._parentPid != value)
				{
					this._parentPid = value;
					base.RaisePropertyChanged("ParentPid");
				}
			}
		}

		public double CpuUsage
		{
			get
			{
				return this._cpuUsage;
			}
			set
			{
				// This is an exact double comparison, and NaN never equals itself, so assigning
				// NaN raises the notification on every set.
				if (this._cpuUsage != value)
				{
					this._cpuUsage = value;
					base.RaisePropertyChanged("CpuUsage");
				}
			}
		}

		public double MemUsage
		{
			get
			{
				return this._memUsage;
			}
			set
			{
				if (this._memUsage != value)
				{
					this._memUsage = value;
					base.RaisePropertyChanged("MemUsage");
				}
			}
		}

		public bool BlackList
		{
			get
			{
				return this._blackList;
			}
			set
			{
				if (this._blackList != value)
				{
					this._blackList = value;
					base.RaisePropertyChanged("BlackList");
				}
			}
		}

		/// <summary>
		/// Returns a shallow copy made with MemberwiseClone. The fields here are value types or
		/// immutable strings, so changing the copy's properties leaves the original unchanged.
		/// </summary>
		public BoostProcess Clone()
		{
			return (BoostProcess)base.MemberwiseClone();
		}
	}
}
