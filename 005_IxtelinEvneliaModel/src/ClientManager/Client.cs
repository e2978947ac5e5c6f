/*
 * Models one game launcher client as a WPF-bindable object. Each setter compares the new value
 * with the stored one and raises change notification only on a real change, so bound views refresh
 * only when something differs. Configuration such as name, type, URLs, checksum, detection
 * settings, version, group and location has no XmlIgnore, while runtime state such as icon,
 * credentials, auto flags, installation state and download progress is marked XmlIgnore and
 * skipped by XmlSerializer. Clone and CopyTo copy every property through the public setters, so a
 * target raises notifications for each field that differs.
 */
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.ClientManager
{
    /// <summary>
    /// Describes a client
    /// </summary>
    public class Client : ObservableObject
    {
        /// <summary>
        /// Starts as an empty string rather than null, so assigning null later counts as a change
        /// and raises a notification.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// The name of client
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String != compares by value, so assigning an equal string raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }


        public const string NamePropertyName = "Name";

        private BitmapImage _icon;

        /// <summary>
        /// Icon for client
        /// </summary>
        [XmlIgnore]
        public BitmapImage Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                // BitmapImage is compared by reference here, so a new image object with identical
                // content still counts as a change.
                if (_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(IconPropertyName);
                }
            }
        }


        public const string IconPropertyName = "Icon";

        /// <summary>
        /// Starts as an empty string, so HasAccountAndPassword is false until both credentials are
        /// filled in.
        /// </summary>
        private string _account = string.Empty;

        /// <summary>
        /// Indicate account to login client
        /// </summary>
        [XmlIgnore]
        public string Account
        {
            get
            {
                return _account;
            }

            set
            {
                if (_account != value)
                {
                    _account = value;
                    RaisePropertyChanged(AccountPropertyName);
                    // HasAccountAndPassword is computed from _account and _password and has no
                    // setter, so it is announced from both credential setters. Without this,
                    // bindings to it would not refresh.
                    RaisePropertyChanged(HasAccountAndPasswordPropertyName);
                }
            }
        }


        public const string AccountPropertyName = "Account";

        /// <summary>
        /// Unlike _account, this field starts as null, and the setter below keeps empty values as
        /// null.
        /// </summary>
        private string _password;

        /// <summary>
        /// Password to login client
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                // Turning "" into null makes a cleared text box equal to the unset state. For
                // example, assigning "" while _password is null raises nothing.
                if (value == string.Empty)
                {
                    value = null;
                }

                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged(PasswordPropertyName);
                    RaisePropertyChanged(HasAccountAndPasswordPropertyName);
                }
            }
        }


        public const string PasswordPropertyName = "Password";

        /// <summary>
        /// Whether both account and password are set
        /// </summary>
        [XmlIgnore]
        public bool HasAccountAndPassword
        {
            get
            {
                // True only when both strings are non-empty. For example, account "abc" with
                // password null gives false, and it becomes true once the password is set to "x".
                return !string.IsNullOrEmpty(_account) && !string.IsNullOrEmpty(_password);
            }
        }


        public const string HasAccountAndPasswordPropertyName = "HasAccountAndPassword";

        /// <summary>
        /// Defaults to true, so new clients log in automatically unless this is switched off.
        /// </summary>
        private bool _isAutoLogin = true;

        /// <summary>
        /// Auto login after launch client
        /// </summary>
        [XmlIgnore]
        public bool IsAutoLogin
        {
            get
            {
                return _isAutoLogin;
            }

            set
            {
                if (_isAutoLogin != value)
                {
                    _isAutoLogin = value;
                    RaisePropertyChanged(IsAutoLoginPropertyName);
                }
            }
        }


        public const string IsAutoLoginPropertyName = "IsAutoLogin";

		/// <summary>
		/// Defaults to true, like IsAutoLogin.
		/// </summary>
		private bool isAutoInstall = true;

		[XmlIgnore]
		public bool IsAutoInstall
		{
			get
			{
				return isAutoInstall;
			}

			set
			{
				if (isAutoInstall == value)
				{
					return;
				}

				// This setter, like those of ClientGroup and Location, raises PropertyChanging
				// before it stores the value. Listeners to that event can still read the old value
				// at that point; the other setters raise only PropertyChanged.
				RaisePropertyChanging(IsAutoInstallPropertyName);
				isAutoInstall = value;
				RaisePropertyChanged(IsAutoInstallPropertyName);
			}
		}


		public const string IsAutoInstallPropertyName = "IsAutoInstall";

        private string _clientType;

        /// <summary>
        /// The type of client 
        /// </summary>
        public string ClientType
        {
            get
            {
                return _clientType;
            }

            set
            {
                if (_clientType != value)
                {
                    _clientType = value;
                    RaisePropertyChanged(ClientTypePropertyName);
                }
            }
        }


        public const string ClientTypePropertyName = "ClientType";

        /// <summary>
        /// Holds its enum type's default value until it is assigned.
        /// </summary>
        private ClientInstallationStates _installationState;
        /// <summary>
        /// Client installation state
        /// </summary>
        [XmlIgnore]
        public ClientInstallationStates InstallationState
        {
            get
            {
                return _installationState;
            }

            set
            {
                if (_installationState != value)
                {
                    _installationState = value;
                    RaisePropertyChanged(InstallationStatePropertyName);
                }
            }
        }


        public const string InstallationStatePropertyName = "InstallationState";

        private string _downloadUrl;

        /// <summary>
        /// The url to download install package
        /// </summary>
        public string DownloadUrl
        {
            get
            {
                return _downloadUrl;
            }

            set
            {
                if (_downloadUrl != value)
                {
                    _downloadUrl = value;
                    RaisePropertyChanged(DownloadUrlPropertyName);
                }
            }
        }


        public const string DownloadUrlPropertyName = "DownloadUrl";


        private string _loginPageUrl;


        /// <summary>
        /// The url when open this client should launch
        /// </summary>
        public string LoginPageUrl
        {
            get
            {
                return _loginPageUrl;
            }

            set
            {
                if (_loginPageUrl != value)
                {
                    _loginPageUrl = value;
                    RaisePropertyChanged(LoginPageUrlPropertyName);
                }
            }
        }


        public const string LoginPageUrlPropertyName = "LoginPageUrl";

        /// <summary>
        /// Stored exactly as given; this class neither computes nor compares a checksum.
        /// </summary>
        private string _setupFileMD5;
        /// <summary>
        /// Setup file md5
        /// </summary>
        public string SetupFileMD5
        {
            get
            {
                return _setupFileMD5;
            }

            set
            {
                if (_setupFileMD5 != value)
                {
                    _setupFileMD5 = value;
                    RaisePropertyChanged(SetupFileMD5PropertyName);
                }
            }
        }


        public const string SetupFileMD5PropertyName = "SetupFileMD5";

        /// <summary>
        /// Byte counts are stored raw. Nothing here keeps DownloadedSize at or below this total,
        /// and a total of zero is accepted, so any progress ratio built from them must allow for
        /// zero.
        /// </summary>
        private long _downloadTotalSize;
        /// <summary>
        /// Total download size in bytes
        /// </summary>
        [XmlIgnore]
        public long DownloadTotalSize
        {
            get
            {
                return _downloadTotalSize;
            }

            set
            {
                if (_downloadTotalSize != value)
                {
                    _downloadTotalSize = value;
                    RaisePropertyChanged(DownloadTotalSizePropertyName);
                }
            }
        }


        public const string DownloadTotalSizePropertyName = "DownloadTotalSize";

        private long _downloadedSize;
        /// <summary>
        /// Download size
        /// </summary>
        [XmlIgnore]
        public long DownloadedSize
        {
            get
            {
                return _downloadedSize;
            }

            set
            {
                if (_downloadedSize != value)
                {
                    _downloadedSize = value;
                    RaisePropertyChanged(DownloadedSizePropertyName);
                }
            }
        }


        public const string DownloadedSizePropertyName = "DownloadedSize";

        /// <summary>
        /// Stored as given; this class only holds the value and does not read the registry.
        /// </summary>
        private string _registry32;
        public string Registry32
        {
            get
            {
                return _registry32;
            }

            set
            {
                if (_registry32 != value)
                {
                    _registry32 = value;
                    RaisePropertyChanged(Registry32PropertyName);
                }
            }
        }


        public const string Registry32PropertyName = "Registry32";

        private string _registry64;
        public string Registry64
        {
            get
            {
                return _registry64;
            }

            set
            {
                if (_registry64 != value)
                {
                    _registry64 = value;
                    RaisePropertyChanged(Registry64PropertyName);
                }
            }
        }


        public const string Registry64PropertyName = "Registry64";

        /// <summary>
        /// The string is stored unparsed. This class does no splitting or wildcard matching on it.
        /// </summary>
        private string _detectAdditionalPath;
        /// <summary>
        /// Additional parameter to detect client is installed
        /// For multiple path, split by semicolons, and any one is exist will be mark as detected. The "*" will be wildcard of program version.
        /// </summary>
        public string DetectAdditionalPath
        {
            get
            {
                return _detectAdditionalPath;
            }

            set
            {
                if (_detectAdditionalPath != value)
                {
                    _detectAdditionalPath = value;
                    RaisePropertyChanged(DetectAdditionalPathPropertyName);
                }
            }
        }


        public const string DetectAdditionalPathPropertyName = "DetectAdditionalPath";

        private DetectModes _detectMode;
        /// <summary>
        /// How to detect, all registy ,all path match or any match
        /// </summary>
        public DetectModes DetectMode
        {
            get
            {
                return _detectMode;
            }

            set
            {
                if (_detectMode != value)
                {
                    _detectMode = value;
                    RaisePropertyChanged(DetectModePropertyName);
                }
            }
        }


        public const string DetectModePropertyName = "DetectMode";

        private global::System.Version _adaptiveVersion;
        /// <summary>
        /// The adaptive program version, if not special, treat as the matched one
        /// </summary>
        public global::System.Version AdaptiveVersion
        {
            get
            {
                return _adaptiveVersion;
            }

            set
            {
                // Version overloads != to compare by value, so assigning an equal instance raises
                // nothing. Null is allowed.
                if (_adaptiveVersion != value)
                {
                    _adaptiveVersion = value;
                    RaisePropertyChanged(AdaptiveVersionPropertyName);
                }
            }
        }


        public const string AdaptiveVersionPropertyName = "AdaptiveVersion";

        private string clientGroup;

        public string ClientGroup
        {
            get
            {
                return clientGroup;
            }

            set
            {
                if (clientGroup == value)
                {
                    return;
                }

                RaisePropertyChanging(ClientGroupPropertyName);
                clientGroup = value;
                RaisePropertyChanged(ClientGroupPropertyName);
            }
        }


        public const string ClientGroupPropertyName = "ClientGroup";

        private string location;

        public string Location
        {
            get
            {
                return location;
            }

            set
            {
                // Follows the same changing-then-changed order as IsAutoInstall and ClientGroup.
                if (location == value)
                {
                    return;
                }

                RaisePropertyChanging(LocationPropertyName);
                location = value;
                RaisePropertyChanged(LocationPropertyName);
            }
        }


        public const string LocationPropertyName = "Location";

        /// <summary>
        /// Builds a client from the constructor defaults and then overwrites each value through
        /// CopyTo. The copy shares the Icon and AdaptiveVersion instances with the source rather
        /// than duplicating them.
        /// </summary>
        public Client Clone()
        {
            Client client = new Client();
            this.CopyTo(client);
            return client;
        }

        /// <summary>
        /// Copies every property through the public setters, so target raises PropertyChanged for
        /// each value that differs, and HasAccountAndPassword also fires after Account and
        /// Password. Password's empty-to-null rule cannot alter the copied value, because the
        /// source never holds "". The target must not be null.
        /// </summary>
        public void CopyTo(Client target)
        {
            target.Name = this.Name;
            target.Icon = this.Icon;
            target.Account = this.Account;
            target.Password = this.Password;
            target.IsAutoLogin = this.IsAutoLogin;
            target.IsAutoInstall = this.IsAutoInstall;
            target.ClientType = this.ClientType;
            target.InstallationState = this.InstallationState;
            target.DownloadUrl = this.DownloadUrl;
            target.LoginPageUrl = this.LoginPageUrl;
            target.SetupFileMD5 = this.SetupFileMD5;
            target.DownloadTotalSize = this.DownloadTotalSize;
            target.DownloadedSize = this.DownloadedSize;
            target.Registry32 = this.Registry32;
            target.Registry64 = this.Registry64;
            target.DetectAdditionalPath = this.DetectAdditionalPath;
            target.DetectMode = this.DetectMode;
            target.AdaptiveVersion = this.AdaptiveVersion;
            target.ClientGroup = this.ClientGroup;
            target.Location = this.Location;
        }
    }
}
