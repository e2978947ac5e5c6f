/*
 * Describes one game file for a defragmentation list as bindable properties: a name, the full
 * target path, a needs-defrag flag, a short display path, an icon and an on-SSD flag. Setting
 * Target also derives WorkPath, which raises its own notification. Every setter notifies only when
 * the value actually changes.
 */
using Ixtelin.WPF.Library;
using System.IO;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.Model.Core
{
	public class DefragItem : ObservableObject
	{
		public const string NamePropertyName = "Name";

		private string _name = string.Empty;

		public const string TargetPropertyName = "Target";

		private string _target = string.Empty;

		public const string IsNeedDefragPropertyName = "IsNeedDefrag";

		private bool _isNeedDefrag = false;

		public const string WorkPathPropertyName = "WorkPath";

		private string _workPath = string.Empty;

		public const string IconSourcePropertyName = "IconSource";

		private BitmapSource _iconSource = null;

		public const string IsResideInSSDPropertyName = "IsResideInSSD";

		private bool _isResideInSSD;

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				if (this._name != value)
				{
					this._name = value;
					base.RaisePropertyChanged("Name");
				}
			}
		}

		public string Target
		{
			get
			{
				return this._target;
			}
			set
			{
				if (this._target != value)
				{
					this._target = value;
					base.RaisePropertyChanged("Target");
					// Target's notification is already raised here, so a path that FileInfo
					// rejects with an exception still changes Target. The empty catch then leaves
					// WorkPath at its old value, and a null or empty Target does the same.
					try
					{
						if (!string.IsNullOrEmpty(value))
						{
							FileInfo fileInfo = new FileInfo(value);
							// Joins the parent folder name and the file name, so
							// C:\Games\Foo\game.exe gives Foo\game.exe. For a file in a drive root
							// the directory name is C:\ itself, which gives C:\\game.exe.
							this.WorkPath = string.Format("{0}\\{1}", fileInfo.Directory.Name, fileInfo.Name);
						}
					}
					catch
					{
					}
				}
			}
		}

		public bool IsNeedDefrag
		{
			get
			{
				return this._isNeedDefrag;
			}
			set
			{
				if (this._isNeedDefrag != value)
				{
					this._isNeedDefrag = value;
					base.RaisePropertyChanged("IsNeedDefrag");
				}
			}
		}

		public string WorkPath
		{
			get
			{
				return this._workPath;
			}
			set
			{
				if (this._workPath != value)
				{
					this._workPath = value;
					base.RaisePropertyChanged("WorkPath");
				}
			}
		}

		public BitmapSource IconSource
		{
			get
			{
				return this._iconSource;
			}
			set
			{
				// BitmapSource is compared by reference, so a different instance with identical
				// pixels still raises a notification.
				if (this._iconSource != value)
				{
					this._iconSource = value;
					base.RaisePropertyChanged("IconSource");
				}
			}
		}

		public bool IsResideInSSD
		{
			get
			{
				return this._isResideInSSD;
			}
			set
			{
				if (this._isResideInSSD == value)
				{
					return;
				}
				this._isResideInSSD = value;
				base.RaisePropertyChanged("IsResideInSSD");
			}
		}
	}
}
