/*
 * Describes one detected game as a data contract, with GameSignatureWithPid attaching a process id
 * to a signature. GameSignature keeps each value in a private field behind a plain get/set
 * property with no checks, so setting one property never changes another. The DataMember names fix
 * the XML element names. The Category, Description and Browsable attributes only shape how a
 * property grid lists the properties. Nested enums supply the codes for platform, source,
 * detection method, blacklist, overlay default and attribute selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// Both members are written as XML elements named exactly signature and pid. A peer must match
    /// that lowercase spelling, because XML names are case-sensitive.
    /// </summary>
    [DataContract(Name = "GameSignatureWithPid", Namespace = "")]
    public class GameSignatureWithPid
    {
        [DataMember(Name = "signature")]
        public GameSignature signature { get; set; }
        /// <summary>
        /// UInt32 holds 0 to 4294967295, and an instance whose pid is never set serializes 0.
        /// </summary>
        [DataMember(Name = "pid")]
        public UInt32 pid { get; set; }
    }

    /// <summary>
    /// The empty Namespace means the elements carry no XML namespace. No member sets IsRequired, so
    /// any element missing from incoming XML leaves its field at the type default. Deserialization
    /// runs no constructor, and this class declares none anyway.
    /// </summary>
    [DataContract(Name = "GameSignature", Namespace = "")]
    public class GameSignature
    {
        /// <summary>
        /// DataContractSerializer writes enums without a DataContract attribute as their member
        /// names, such as WINDOWS. Renaming a member therefore changes the XML, and a name missing
        /// from the reader's enum makes deserialization fail.
        /// </summary>
        public enum GamePlatform
        {
            WINDOWS = 0,
            OSX = 1,
            LINUX = 2,
            OTHER = 3
        };

        /// <summary>
        /// DIRECT is zero, so a signature whose Source was never set reports DIRECT, not UNKNOWN.
        /// </summary>
        public enum GameSource
        {
            DIRECT = 0,
            ORIGIN = 1,
            STEAM = 2,
            GAMEFLY = 3,
            UNKNOWN = 4
        };

        /// <summary>
        /// NONE is zero and is what an untouched DetectingMethod holds. The members are numbered
        /// consecutively, so inserting one in the middle renumbers every later member for any code
        /// that stores the integer.
        /// </summary>
        public enum DetectMethod
        {
            NONE = 0,
            REGISTRY = 1,
            REGISTRY_GAMEUX = 2,
            REGISTRY_UNINSTALL = 3,
            REGISTRY_DEFAULT = 4,
            EXE_PATH = 5,
            EXE_PATH_AUTODETECT = 6,
            MANUAL = 7,
            DEEP_SEARCH = 8,
            STEAM_ID = 9,
            STEAM_EXE = 10,
            STEAM_REGISTRY = 11
        };

        /// <summary>
        /// NONE is zero, so a signature is not IGNORED unless BlackListOption is set explicitly.
        /// </summary>
        public enum BlacklistOptions
        {
            NONE = 0,
            IGNORED = 1
        }

        /// <summary>
        /// Here TRUE is 0 and FALSE is 1, the reverse of GameAttributeOption and GameAttributeState
        /// in Common. A new GameSignature therefore has OverlayDefault TRUE. Casting a 0/1 value
        /// straight across between these enums flips its meaning.
        /// </summary>
        public enum OverlayDefaultSetting
        {
            TRUE = 0,
            FALSE = 1
        }

        /// <summary>
        /// ALL (6) follows the five single attributes as a separate value, not a bit mask. The
        /// members are consecutive integers, so combining them with | gives meaningless results.
        /// </summary>
        public enum GameAttribute
        {
            ALIAS = 0,
            HIDDEN_STATE = 1,
            FAVORITE_STATE = 2,
            OVERLAY_STATE = 3,
            HWBOOST_STATE = 4,
            ENTRY_GUID = 5,
            ALL = 6,
        };

        /// <summary>
        /// These are the backing fields for the properties below, and each is touched only by its
        /// own property. None is initialized, so strings start null, Guids start as Guid.Empty,
        /// DateTimes as DateTime.MinValue and enums as their zero member.
        /// </summary>
        private string _defaultExe;
        private string _defaultFolder;
        private string _defaultFolderExe;
        private string _defaultSteamID;
        private string _displayName;
        private string _manufacturer;
        private GameSource _source;
        private string _version;
        /// <summary>
        /// The Icon reference is stored as given, and nothing in this class disposes it.
        /// </summary>
        private Icon _gameIcon;
        private string _displayIconPath;
        private Guid _entryGUID;
        private Guid _gameGUID;
        private string _gameID;
        private GamePlatform _platform;
        private string _machineID;
        private string _launchParams;
        private string _launchExe;
        private string _launchUrl;
        private string _launchHelper;
        private string _registryKey;
        private string _registryPathKeyName;
        private DetectMethod _detectMethod;
        private DateTime _startTime;
        private DateTime _stopTime;
        private DateTime _lastInteractTime;
        private string _processName;
        private bool _overlayEnabled;
        private string _overlayTrackingOption01;
        private bool _hwBoostEnabled;
        private string _gameInfo;
        private string _gameInfoRIG;
        private string _renderOptionDx9;
        private string _renderOptionDx10;
        private string _renderOptionDx11;
        private BlacklistOptions _blackListOption;
        private OverlayDefaultSetting _overlayDefault;

        #region GameProperties
        /// <summary>
        /// A property grid sorts categories by name, so the prefixes 1. to 4. list Info,
        /// Identification, Launch Info and Detect Info in that order.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "DisplayName")]
        [Description("Display name of the game")]
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// The XML element is PlatForm with a capital F, matching the property. A peer writing
        /// Platform would not match, because XML names are case-sensitive, and the field would stay
        /// WINDOWS.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "PlatForm")]
        public GamePlatform PlatForm
        {
            get
            {
                return _platform;
            }
            set
            {
                _platform = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "Manufacturer")]
        [Description("Publisher of the game")]
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "Source")]
        [Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        public GameSource Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "Version")]
        [Description("Current version of the game")]
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "HWBoostEnabled")]
        [Description("Hardware Boosting is enabled or not")]
        public bool HWBoostEnabled
        {
            get
            {
                return _hwBoostEnabled;
            }
            set
            {
                _hwBoostEnabled = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "OverlayEnabled")]
        [Description("Overlay is enabled or not")]
        public bool OverlayEnabled
        {
            get
            {
                return _overlayEnabled;
            }
            set
            {
                _overlayEnabled = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "OverlayTrackingOption01")]
        [Description("Option for tracking")]
        public string OverlayTrackingOption01
        {
            get
            {
                return _overlayTrackingOption01;
            }
            set
            {
                _overlayTrackingOption01 = value;
            }
        }

        /// <summary>
        /// A plain string that shares its name with the GameInfo class in Common.cs but has no link
        /// to that type.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "GameInfo")]
        [Description("GameInfo - Xtrap or Direct Input")]
        public string GameInfo
        {
            get
            {
                return _gameInfo;
            }
            set
            {
                _gameInfo = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "GameInfoRIG")]
        [Description("GameInfoRIG - Xtrap or Direct Input for RIG")]
        public string GameInfoRIG
        {
            get
            {
                return _gameInfoRIG;
            }
            set
            {
                _gameInfoRIG = value;
            }
        }

        /// <summary>
        /// The RenderOption strings are free-form, and nothing here checks their content.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "RenderOptionDx9")]
        [Description("Dx9 option")]
        public string RenderOptionDx9
        {
            get
            {
                return _renderOptionDx9;
            }
            set
            {
                _renderOptionDx9 = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "RenderOptionDx10")]
        [Description("Overlay is enabled or not")]
        public string RenderOptionDx10
        {
            get
            {
                return _renderOptionDx10;
            }
            set
            {
                _renderOptionDx10 = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "RenderOptionDx11")]
        [Description("Overlay is enabled or not")]
        public string RenderOptionDx11
        {
            get
            {
                return _renderOptionDx11;
            }
            set
            {
                _renderOptionDx11 = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "BlackListOption")]
        [Description("Blacklist Option")]
        public BlacklistOptions BlackListOption
        {
            get
            {
                return _blackListOption;
            }
            set
            {
                _blackListOption = value;
            }
        }

        [Category("1.Info")]
        [DataMember(Name = "OverlayDefault")]
        [Description("Default overlay setting")]
        public OverlayDefaultSetting OverlayDefault
        {
            get
            {
                return _overlayDefault;
            }
            set
            {
                _overlayDefault = value;
            }
        }

        /// <summary>
        /// EntryGUID and GameGUID are separate fields, and neither is generated here, so both stay
        /// Guid.Empty until assigned.
        /// </summary>
        [Category("2.Identification")]
        [DataMember(Name = "EntryGUID")]
        public Guid EntryGUID
        {
            get
            {
                return _entryGUID;
            }
            set
            {
                _entryGUID = value;
            }
        }

        [Category("2.Identification")]
        [DataMember(Name = "GameGUID")]
        public Guid GameGUID
        {
            get
            {
                return _gameGUID;
            }
            set
            {
                _gameGUID = value;
            }
        }

        [Category("2.Identification")]
        [DataMember(Name = "GameID")]
        public string GameID
        {
            get
            {
                return _gameID;
            }
            set
            {
                _gameID = value;
            }
        }

        /// <summary>
        /// Browsable(false) only hides MachineID from a property grid; it is still a DataMember and
        /// is serialized like the other members.
        /// </summary>
        [Browsable(false)]
        [Category("2.Identification")]
        [DataMember(Name = "MachineID")]
        public string MachineID
        {
            get
            {
                return _machineID;

            }
            set
            {
                _machineID = value;
            }
        }

        /// <summary>
        /// Held as one string; nothing here splits or quotes it.
        /// </summary>
        [Category("3.Launch Info")]
        [DataMember(Name = "LaunchParams")]
        [Description("Optional parameters for launching the game")]
        public string LaunchParams
        {
            get
            {
                return _launchParams;
            }
            set
            {
                _launchParams = value;
            }
        }

        /// <summary>
        /// Browsable(true) is already the default, so it changes nothing about how LaunchExe is
        /// shown.
        /// </summary>
        [Category("3.Launch Info")]
        [DataMember(Name = "LaunchExe")]
        [Description("Verified exe path of the game")]
        [Browsable(true)]
        public string LaunchExe
        {
            get
            {
                return _launchExe;
            }
            set
            {
                _launchExe = value;
            }
        }

        [Browsable(true)]
        [Category("3.Launch Info")]
        [DataMember(Name = "LaunchUrl")]
        [Description("Verified URL of the steam game")]
        public string LaunchUrl
        {
            get
            {
                return _launchUrl;
            }
            set
            {
                _launchUrl = value;
            }
        }

        [Browsable(true)]
        [Category("3.Launch Info")]
        [DataMember(Name = "LaunchHelper")]
        [Description("Launch Helper for the game")]
        public string LaunchHelper
        {
            get
            {
                return _launchHelper;
            }
            set
            {
                _launchHelper = value;
            }
        }

        [Category("4.Detect Info")]
        [DataMember(Name = "DefaultExe")]
        [Description("Default exe of the game")]
        public string DefaultExe
        {
            get
            {
                return _defaultExe;
            }
            set
            {
                _defaultExe = value;
            }
        }

        [Category("4.Detect Info")]
        [DataMember(Name = "DefaultFolder")]
        [Description("Default folder where the game can be found")]
        public string DefaultFolder
        {
            get
            {
                return _defaultFolder;
            }
            set
            {
                _defaultFolder = value;
            }
        }

        [Category("4.Detect Info")]
        [DataMember(Name = "DefaultFolderExe")]
        [Description("Default Parent Folder + Exe")]
        public string DefaultFolderExe
        {
            get
            {
                return _defaultFolderExe;
            }
            set
            {
                _defaultFolderExe = value;
            }
        }

        /// <summary>
        /// Held as a string, not a number, so the digits pass through unchanged, including any
        /// leading zeros.
        /// </summary>
        [Category("4.Detect Info")]
        [DataMember(Name = "DefaultSteamID")]
        [Description("Default Steam ID where the game can be found")]
        public string DefaultSteamID
        {
            get
            {
                return _defaultSteamID;
            }
            set
            {
                _defaultSteamID = value;
            }
        }

        /// <summary>
        /// Stored as given, with no check that the registry key exists.
        /// </summary>
        [Category("4.Detect Info")]
        [DataMember(Name = "RegistryKey")]
        [Description("Registry where the exe path of the game could be found")]
        public string RegistryKey
        {
            get
            {
                return _registryKey;
            }
            set
            {
                _registryKey = value;
            }
        }

        [Category("4.Detect Info")]
        [DataMember(Name = "RegistryPathKeyName")]
        [Description("Registry key name where the exe path of the game could be found")]
        public string RegistryPathKeyName
        {
            get
            {
                return _registryPathKeyName;
            }
            set
            {
                _registryPathKeyName = value;
            }
        }

        /// <summary>
        /// Appears under 1.Info in a property grid, even though it sits among the detection and
        /// timing properties in this file.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "LastInteractTime")]
        [Description("Time when the item interact with user")]
        public DateTime LastInteractTime
        {
            get
            {
                return _lastInteractTime;
            }
            set
            {
                _lastInteractTime = value;
            }
        }

        /// <summary>
        /// This property and those after it have no Category, so a property grid puts them in its
        /// Misc group.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "DetectingMethod")]
        public DetectMethod DetectingMethod
        {
            get
            {
                return _detectMethod;
            }
            set
            {
                _detectMethod = value;
            }
        }

        /// <summary>
        /// StartTime and StopTime are set independently, and nothing here orders them. StopTime can
        /// therefore be earlier than StartTime, and both read DateTime.MinValue until set.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "StartTime")]
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        [Browsable(true)]
        [DataMember(Name = "StopTime")]
        public DateTime StopTime
        {
            get
            {
                return _stopTime;
            }
            set
            {
                _stopTime = value;
            }
        }

        [Browsable(true)]
        [DataMember(Name = "ProcessName")]
        public string ProcessName
        {
            get
            {
                return _processName;
            }
            set
            {
                _processName = value;
            }
        }

        /// <summary>
        /// A null icon is written as an element marked nil and reads back as null.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "GameIcon")]
        public System.Drawing.Icon GameIcon
        {
            get
            {
                return _gameIcon;
            }
            set
            {
                _gameIcon = value;
            }
        }

        /// <summary>
        /// A path string kept apart from GameIcon; setting one does not update the other.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "DisplayIconPath")]
        public string DisplayIconPath
        {
            get
            {
                return _displayIconPath;
            }
            set
            {
                _displayIconPath = value;
            }
        }
        #endregion

    }; //public class GameSignature

}; //namespace Ixtelin.GameScannerCommon
