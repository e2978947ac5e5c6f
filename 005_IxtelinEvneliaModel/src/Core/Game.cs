/*
 * Represents one library game, combining launch settings, display imagery and play history, with
 * every setter raising a change notification only on a real change. Assigning IconSource
 * immediately builds a reduced-resolution copy that is exposed as BluredIconSource. Changes to
 * Group and RecentlyPlayedTime are pushed into the companion GameSave object created in the
 * constructor. Identity is by GUID, except that two games which both have an empty GUID compare by
 * their launch executable path, ignoring case; the == operator and the hash code follow the same
 * key. Members marked XmlIgnore hold runtime-only state and are left out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.WPF.Library;
using Ixtelin.Evnelia.Model.VR;

namespace Ixtelin.Evnelia.Model.Core
{
    public class Game : ObservableObject
    {
        public const string IDPropertyName = "ID";
        /// <summary>
        /// Strings here start as empty rather than null, so bindings and comparisons see a value
        /// before anything is assigned.
        /// </summary>
        private string _id = string.Empty;
        public string ID
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(IDPropertyName);
                }
            }
        }

        public const string GUIDPropertyName = "GUID";
        /// <summary>
        /// Guid.Empty marks a game with no assigned identity; in that case equality and hashing
        /// switch to LaunchExe.
        /// </summary>
        private Guid _guid = Guid.Empty;
        public Guid GUID
        {
            get { return _guid; }
            set
            {
                if (_guid != value)
                {
                    _guid = value;
                    RaisePropertyChanged(GUIDPropertyName);
                }
            }
        }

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

        public const string OriginNamePropertyName = "OriginName";
        private string _originName = string.Empty;
        public string OriginName
        {
            get { return _originName; }
            set
            {
                if (_originName != value)
                {
                    _originName = value;
                    RaisePropertyChanged(OriginNamePropertyName);
                }
            }
        }

        public const string LaunchExePropertyName = "LaunchExe";
        private string _launchExe = string.Empty;
        public string LaunchExe
        {
            get { return _launchExe; }
            set
            {
                if (_launchExe != value)
                {
                    _launchExe = value;
                    RaisePropertyChanged(LaunchExePropertyName);
                }
            }
        }

        public const string LauncherHelperPropertyName = "LauncherHelper";
        /// <summary>
        /// Unlike the string fields, this list starts null. The setter compares references only, so
        /// adding items to the existing list raises no notification.
        /// </summary>
        private List<string> _launcherHelper;
        public List<string> LauncherHelper
        {
            get { return _launcherHelper; }
            set
            {
                if (_launcherHelper == value) return;
                _launcherHelper = value;
                RaisePropertyChanged(LauncherHelperPropertyName);
            }
        }

        public const string LaunchUrlPropertyName = "LaunchUrl";
        private string _launchUrl = string.Empty;
        public string LaunchUrl
        {
            get { return _launchUrl; }
            set
            {
                if (_launchUrl != value)
                {
                    _launchUrl = value;
                    RaisePropertyChanged(LaunchUrlPropertyName);
                }
            }
        }

        public const string LaunchParamsPropertyName = "LaunchParams";
        private string _launchParams = string.Empty;
        public string LaunchParams
        {
            get { return _launchParams; }
            set
            {
                if (_launchParams != value)
                {
                    _launchParams = value;
                    RaisePropertyChanged(LaunchParamsPropertyName);
                }
            }
        }

        public const string SupportExternalDevicePropertyName = "SupportExternalDevice";
        private ExternalDeviceType _supportExternalDevice;
        public ExternalDeviceType SupportExternalDevice
        {
            get { return _supportExternalDevice; }
            set
            {
                if (_supportExternalDevice != value)
                {
                    _supportExternalDevice = value;
                    RaisePropertyChanged(SupportExternalDevicePropertyName);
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

        public const string CategoryPropertyName = "Category";
        /// <summary>
        /// New games default to the Origin category until a caller sets another one.
        /// </summary>
        private GameCategory _category = GameCategory.Origin;
        public GameCategory Category
        {
            get { return _category; }
            set
            {
                if (_category != value)
                {
                    _category = value;
                    RaisePropertyChanged(CategoryPropertyName);
                }
            }
        }

        public const string IconSourcePropertyName = "IconSource";
        private BitmapSource _iconSource;
        /// <summary>
        /// Images, brushes and runtime flags carry XmlIgnore, so only the plain settings end up in
        /// serialized XML.
        /// </summary>
        [XmlIgnore]
        public BitmapSource IconSource
        {
            get { return _iconSource; }
            set
            {
                if (_iconSource != value)
                {
                    _iconSource = value;
                    RaisePropertyChanged(IconSourcePropertyName);
                    // Runs after the IconSource notification, so listeners see the new icon before
                    // the blurred copy is rebuilt. A null icon leaves BluredIconSource null.
                    RefreshBluredIconSource();
                }
            }
        }

        public const string BluredIconSourcePropertyName = "BluredIconSource";
        /// <summary>
        /// Read-only from outside: it changes only when IconSource is assigned, which rebuilds it
        /// and raises its notification.
        /// </summary>
        private BitmapSource _bluredIconSource;
        [XmlIgnore]
        public BitmapSource BluredIconSource
        {
            get { return _bluredIconSource; }
        }

        public const string IconBackgroundPropertyName = "IconBackground";
        private Brush _iconBackground;
        [XmlIgnore]
        public Brush IconBackground
        {
            get { return _iconBackground; }
            set
            {
                if (_iconBackground != value)
                {
                    _iconBackground = value;
                    RaisePropertyChanged(IconBackgroundPropertyName);
                }
            }
        }

        public const string GroupPropertyName = "Group";
        private GameGroupType _group = GameGroupType.Normal;
        public GameGroupType Group
        {
            get { return _group; }
            set
            {
                if (_group != value)
                {
                    _group = value;
                    RaisePropertyChanged(GroupPropertyName);
                    // The new group is copied into GameSave after notifying, so the saved record
                    // follows the bound property; GameSave must be non-null here or the assignment
                    // throws.
                    GameSave.GroupType = _group;
                }
            }
        }

        public const string RecentlyPlayedTimePropertyName = "RecentlyPlayedTime";
        private DateTime _recentlyPlayedTime;
        public DateTime RecentlyPlayedTime
        {
            get { return _recentlyPlayedTime; }
            set
            {
                if (_recentlyPlayedTime != value)
                {
                    _recentlyPlayedTime = value;
                    RaisePropertyChanged(RecentlyPlayedTimePropertyName);
                    // Mirrored into GameSave in the same way as Group; Playtime below is not
                    // mirrored.
                    GameSave.RecentlyPlayedTime = _recentlyPlayedTime;
                }
            }
        }

        public const string PlaytimePropertyName = "Playtime";
        private double _playtime;
        public double Playtime
        {
            get { return _playtime; }
            set
            {
                if (_playtime != value)
                {
                    _playtime = value;
                    RaisePropertyChanged(PlaytimePropertyName);
                }
            }
        }

        public const string CoverTypePropertyName = "CoverType";
        private GameCoverType _coverType;
        public GameCoverType CoverType
        {
            get { return _coverType; }
            set
            {
                if (_coverType != value)
                {
                    _coverType = value;
                    RaisePropertyChanged(CoverTypePropertyName);
                }
            }
        }

        public const string OverlayEnabledPropertyName = "OverlayEnabled";
        private bool _overlayEnabled;
        public bool OverlayEnabled
        {
            get { return _overlayEnabled; }
            set
            {
                if (_overlayEnabled != value)
                {
                    _overlayEnabled = value;
                    RaisePropertyChanged(OverlayEnabledPropertyName);
                }
            }
        }

        private bool _isOverlayOn;

        public bool IsOverlayON
        {
            get { return _isOverlayOn; }
            set
            {
                if (_isOverlayOn == value) return;
                _isOverlayOn = value;
                // No name constant exists for this property, so this literal must match the
                // property name exactly for bindings to update.
                RaisePropertyChanged("IsOverlayON");
            }
        }

        [XmlIgnore]
        public bool IsStartFromLauncher { get; set; }

        [XmlIgnore]
        public bool IsStartFromMinWindow { get; set; }

        [XmlIgnore]
        public string MonitorWorkPath { get; set; }

        [XmlIgnore]
        public string DisplayIconPath { get; set; }

        [XmlIgnore]
        public string CoverName { get; set; }

        [XmlIgnore]
        public bool IsRunning { get; set; }

        [XmlIgnore]
        public const string GameSavePropertyName = "GameSave";
        private GameSave _gameSave;

        [XmlIgnore]
        public GameSave GameSave
        {
            get { return _gameSave; }
            set
            {
                if (_gameSave != value)
                {
                    _gameSave = value;
                    RaisePropertyChanged(GameSavePropertyName);
                }
            }
        }

        public const string InstallationPropertyName = "Installation";
        private VRProductAgent _installation;

        [XmlIgnore]
        public VRProductAgent Installation
        {
            get { return _installation; }
            set
            {
                if (_installation == value) 
                    return;
                _installation = value;
                RaisePropertyChanged(InstallationPropertyName);
            }
        }

        public const string IsFakePropertyName = "IsFake";
        private bool _isFake;

        [XmlIgnore]
        public bool IsFake
        {
            get { return _isFake; }
            set
            {
                if (_isFake == value) 
                    return;
                _isFake = value;
                RaisePropertyChanged(IsFakePropertyName);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public Game()
        {
            // Writes the field directly, so no notification fires during construction. The
            // GameSave is given a reference to this game.
            _gameSave = new GameSave(this);
        }

        public Game Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the same GameSave,
            // LauncherHelper list, images, brush and Installation references as the original.
            return (Game)this.MemberwiseClone();
        }

        public bool Equals(Game other)
        {
            if (other == null) return false;
            return this.Equals((object)other);
        }

        public override bool Equals(object other)
        {
            if (other == null) return false;

            Game otherGame = other as Game;
            if (otherGame == null) return false;

            // When both GUIDs are empty, the executable paths are compared ignoring case: for
            // example, Game.exe and GAME.EXE match, and two null paths also match. If only one
            // GUID is empty, the GUIDs differ and the result is false.
            if (Guid.Empty == this.GUID && otherGame.GUID == Guid.Empty)
                return string.Equals(this._launchExe, otherGame._launchExe, StringComparison.InvariantCultureIgnoreCase);
            else
                return this.GUID == otherGame.GUID;
        }

        public static bool operator ==(Game firstGame, Game secondGame)
        {
            // The same reference is equal, including two nulls; the casts to object below keep
            // this operator from calling itself.
            if (object.ReferenceEquals(firstGame, secondGame))
            {
                return true;
            }

            if (((object)firstGame == null) || ((object)secondGame == null))
            {
                return false;
            }

            // Applies the same empty-GUID fallback to the launch executable as Equals(object).
            if (Guid.Empty == firstGame.GUID && secondGame.GUID == Guid.Empty)
                return string.Equals(firstGame._launchExe, secondGame._launchExe, StringComparison.InvariantCultureIgnoreCase);
            else
                return firstGame.GUID == secondGame.GUID;
        }

        public static bool operator !=(Game firstGame, Game secondGame)
        {
            return !(firstGame == secondGame);
        }

        public override int GetHashCode()
        {
            // Hashes the key that equality uses: the GUID when it is set, otherwise LaunchExe,
            // with null treated as an empty string.
            return this.GUID == Guid.Empty ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(this._launchExe ?? string.Empty) : this.GUID.GetHashCode();
        }

        private void RefreshBluredIconSource()
        {
            // The default reduction factor is 5; icons 64 units wide or less use 2 so that the
            // small copy keeps enough pixels. For example, a 48 by 48 icon becomes 24 by 24, and a
            // 200 by 100 cover becomes 40 by 20.
            int blurLevel = 5;
            if (IconSource != null && IconSource.Width <= 64) blurLevel = 2;
            _bluredIconSource = Blur(IconSource, blurLevel);
            RaisePropertyChanged(BluredIconSourcePropertyName);
        }

        /// <summary>
        /// Produces a low-resolution copy by encoding the source to PNG in memory and decoding it
        /// back at 1/blurLevel of its height. Returns null for a missing or zero-sized image, and
        /// the original image when encoding or decoding fails.
        /// </summary>
        private BitmapSource Blur(BitmapSource cover, int blurLevel)
        {
            if (cover == null || cover.Width <= 0 || cover.Height <= 0)
                return null;

            MemoryStream tempStream = new MemoryStream();
            try
            {
                var pngEncoder = new PngBitmapEncoder();
                // BitmapFrame.Create wraps the source, so any BitmapSource, not only a file-backed
                // one, can be encoded.
                pngEncoder.Frames.Add(BitmapFrame.Create(cover));
                pngEncoder.Save(tempStream);
                // The stream must be rewound before BitmapImage reads it; otherwise decoding would
                // start at the end of the data.
                tempStream.Seek(0, SeekOrigin.Begin);
            }
            catch
            {
                tempStream.Dispose();
                return cover;
            }

            // For example, a 300 by 150 cover at level 5 gives aspect 2, shortSize 30 and longSize
            // 60, so it is decoded at 60 by 30 pixels. shortSize is always the height and longSize
            // the width, whichever is longer, and the int casts truncate.
            double aspect = cover.Width / cover.Height;
            int shortSize = (int)(cover.Height / blurLevel);
            int longSize = (int)(shortSize * aspect);
            BitmapImage smallPic = new BitmapImage();
            try
            {
                smallPic.BeginInit();
                // OnLoad reads the whole stream during EndInit, which allows the stream to be
                // disposed right afterwards. Freeze makes the result immutable and usable from
                // other threads.
                smallPic.CacheOption = BitmapCacheOption.OnLoad;
                smallPic.CreateOptions = BitmapCreateOptions.None;
                smallPic.StreamSource = tempStream;
                smallPic.DecodePixelWidth = longSize;
                smallPic.DecodePixelHeight = shortSize;
                smallPic.EndInit();
                smallPic.Freeze();
            }
            catch
            {
                tempStream.Dispose();
                return cover;
            }
            tempStream.Dispose();

            return smallPic;
        }
    }
}
