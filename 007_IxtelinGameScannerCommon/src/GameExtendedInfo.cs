/*
 * Holds the extended metadata for one game as a flat data contract: descriptive and commercial
 * details, age ratings, languages, input devices, preferences for Ixtelin features and play-time
 * totals. Every property is auto-implemented and marked with DataMember, Description and
 * Browsable, so one object serves both data contract serialization and property-grid style editors
 * that read those attributes. The class has no logic, validation or shared state. Values are
 * stored exactly as assigned, and fields that are never set keep their type defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// With Namespace set to the empty string, serialized elements carry no XML namespace. No
    /// DataMember sets an Order, so DataContractSerializer writes the members sorted alphabetically
    /// by their Name values rather than in declaration order. That serializer does not run
    /// constructors, and there are no initializers here, so a member missing from the input keeps
    /// its default value.
    /// </summary>
    [DataContract(Name = "GameExtendedInfo", Namespace = "")]
    public class GameExtendedInfo
    {
        /// <summary>
        /// Members have no explicit values and are numbered from 0 in declaration order. A new
        /// GameExtendedInfo therefore has Genre ACTION, and inserting a member shifts the numeric
        /// value of every member after it.
        /// </summary>
        public enum GameGenre_T
        {
            ACTION,
            ACTION_ADVENTURE,
            ADVENTURE,
            ROLE_PLAYING,
            SIMULATION,
            STRATEGY,
            MMO_ROLE_PLAYING,
            OTHER
        }
        /// <summary>
        /// UNKNOWN is first so that the default value 0 means no rating is known.
        /// </summary>
        public enum RatingESRB_T
        {
            UNKNOWN,
            EARLY_CHILDHOOD,
            EVERYONE,
            EVERYONE_10,
            TEEN,
            MATURE,
            ADULTS_ONLY,
            RATING_PENDING
        }
        /// <summary>
        /// The numeric value of each member is its position, not the age it names. For example,
        /// (int)EIGHTEEN is 5, not 18, so code that needs the age must map the member explicitly.
        /// </summary>
        public enum RatingPEGIAge_T
        {
           UNKNOWN,
           THREE,
           SEVEN,
           TWELVE,
           SIXTEEN,
           EIGHTEEN
        }

        /// <summary>
        /// This is not a [Flags] enum, and the values run 0 to 8 consecutively, so the property
        /// holds a single descriptor. ORing members together lands on other members: VIOLENCE |
        /// BAD_LANGUAGE is 1 | 2 = 3, which reads back as FEAR.
        /// </summary>
        public enum RatingPEGIDesc_T
        {
            UNKNOWN,
            VIOLENCE,
            BAD_LANGUAGE,
            FEAR,
            SEX,
            DRUGS,
            GAMBLING,
            DISCRIMINATION,
            ONLINE
        }
        
        /// <summary>
        /// SupportingDevices_T and ControlDevices_T both declare STEERING_WHEEL and FLIGHT_STICK,
        /// but they are separate types. Converting between them needs a cast or a mapping by name.
        /// </summary>
        public enum SupportingDevices_T
        {
            UNKNOWN,
            X_INPUT,       //XInput (Generally for Gamepads)
            DIRECT_INPUT,  //DirectInput (Generally For All)
            STEERING_WHEEL,
            FLIGHT_STICK,
            R_INPUT
        }
        public enum ControlDevices_T
        {
            UNKNOWN,
            GAMEPAD,
            KEYBOARD_MOUSE,
            STEERING_WHEEL,
            FLIGHT_STICK,
            TOUCH_SCREEN
        }
        /// <summary>
        /// There is no UNKNOWN member, so the default value 0 is PURCHASE_REQUIRED. A record that
        /// never sets PaymentModel reads as purchase required.
        /// </summary>
        public enum PaymentModel_T
        {
            PURCHASE_REQUIRED,
            FREE_TO_PLAY,
            SUBSCRIPTION_REQUIRED
        }
        /// <summary>
        /// UNKNOWN is 0 and is the default value of PreferDx.
        /// </summary>
        public enum DirectX_T
        {
            UNKNOWN,
            DX9,
            DX10,
            DX11
        }

        //descriptive section
        [Description("Display name of the game")]
        [DataMember(Name = "_DisplayName")]
        [Browsable(true)]
        public string _DisplayName
        {
            // None of the string properties is checked, so any of them may hold null or an empty
            // string.
            get;
            set;
        }

        /// <summary>
        /// Until a GUID is assigned, this property is Guid.Empty, as are ExpansionOfGUID and
        /// SpecialEditionOfGuid.
        /// </summary>
        [Description("Entry GUID of the game")]
        [DataMember(Name = "_EntryGUID")]
        [Browsable(true)]
        public Guid _EntryGUID
        {
            get;
            set;
        }

        [Description("Game ID of the game")]
        [DataMember(Name = "_GameID")]
        [Browsable(true)]
        public string _GameID
        {
            get;
            set;
        }

        [Description("Genre of the game")]
        [DataMember(Name = "Genre")]
        [Browsable(true)]
        public GameGenre_T Genre
        {
            get;
            set;
        }

        [Description("Expansion pack – is the game an expansion of another title")]
        [DataMember(Name = "Expansion")]
        [Browsable(true)]
        public bool Expansion
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing ties this GUID to the Expansion flag. Either one can be set without the other,
        /// so readers must check both.
        /// </summary>
        [Description("Expansion game signature – GUID to the game for which this game is an expansion")]
        [DataMember(Name = "ExpansionOfGUID")]
        [Browsable(true)]
        public Guid ExpansionOfGUID
        {
            get;
            set;
        }


        [Description("Special edition – is the game a special edition of another title")]
        [DataMember(Name = "SpecialEdition")]
        [Browsable(true)]
        public bool SpecialEdition
        {
            get;
            set;
        }

        [Description("Special edition – GUID to the game of which this game is a special edition)")]
        [DataMember(Name = "SpecialEditionOfGuid")]
        [Browsable(true)]
        public Guid SpecialEditionOfGuid
        {
            get;
            set;
        }

        /// <summary>
        /// PurchaseRequired and SubscriptionRequired are stored separately from PaymentModel, and
        /// the class does not keep them consistent with it or with each other.
        /// </summary>
        [Description("Purchase required flag (must the user pay an up-front cost to license the title))")]
        [DataMember(Name = "PurchaseRequired")]
        [Browsable(true)]
        public bool PurchaseRequired
        {
            get;
            set;
        }

        [Description("Subscription required flag (must the user pay a recurring subscription to play the title)")]
        [DataMember(Name = "SubscriptionRequired")]
        [Browsable(true)]
        public bool SubscriptionRequired
        {
            get;
            set;
        }

        [Description("In-game transactions flag (does the game support in-game transactions)")]
        [DataMember(Name = "InGameTransaction")]
        [Browsable(true)]
        public bool InGameTransaction
        {
            get;
            set;
        }

        [Description("In-game virtual currency flag (does the game support in-game virtual currency)")]
        [DataMember(Name = "InGameVirtualCurrency")]
        [Browsable(true)]
        public bool InGameVirtualCurrency
        {
            get;
            set;
        }        

        [Description("URL to sign up for and manage a game account")]
        [DataMember(Name = "URLSignUp")]
        [Browsable(true)]
        public string URLSignUp
        {
            get;
            set;
        }
        
        [Description("URL to add game time")]
        [DataMember(Name = "URLGameTime")]
        [Browsable(true)]
        public string URLGameTime
        {
            get;
            set;
        }

        [Description("URL to add virtual currency")]
        [DataMember(Name = "URLAddVirtualCurrency")]
        [Browsable(true)]
        public string URLAddVirtualCurrency
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one model only; a game both bought and subscribed to can be recorded only through
        /// the two boolean flags.
        /// </summary>
        [Description("Payment model including “Free to play”, “Subscription-based”, and “Purchase”")]
        [DataMember(Name = "PaymentModel")]
        [Browsable(true)]
        public PaymentModel_T PaymentModel
        {
            get;
            set;
        }

        [Description("Achievements support")]
        [DataMember(Name = "AchievementsSupported")]
        [Browsable(true)]
        public bool AchievementsSupported
        {
            get;
            set;
        }

        [Description("Type of achievements supported (by 3rd party service) ")]
        [DataMember(Name = "AchievementsType")]
        [Browsable(true)]
        public string AchievementsType
        {
            get;
            set;
        }

        [Description("ESRB Rating")]
        [DataMember(Name = "Rating_ESRB")]
        [Browsable(true)]
        public RatingESRB_T Rating_ESRB
        {
            get;
            set;
        }

        [Description("ESRB Rating reason")]
        [DataMember(Name = "Rating_ESRB_Reason")]
        [Browsable(true)]
        public string Rating_ESRB_Reason
        {
            get;
            set;
        }

        [Description("PEGI Rating Age")]
        [DataMember(Name = "Rating_PEGI_Age")]
        [Browsable(true)]
        public RatingPEGIAge_T Rating_PEGI_Age
        {
            get;
            set;
        }
        [Description("PEGI Rating ")]
        [DataMember(Name = "Rating_PEGI_Desc")]
        [Browsable(true)]
        public RatingPEGIDesc_T Rating_PEGI_Desc
        {
            get;
            set;
        }

        [Description("PEGI Rating reason")]
        [DataMember(Name = "Rating_PEGI_Reason")]
        [Browsable(true)]
        public string Rating_PEGI_Reason
        {
            get;
            set;
        }

        /// <summary>
        /// If never assigned, ReleaseDate is DateTime.MinValue, so that value marks an unknown
        /// date.
        /// </summary>
        [Description("Release date")]
        [DataMember(Name = "ReleaseDate")]
        [Browsable(true)]
        public DateTime ReleaseDate
        {
            get;
            set;
        }

        /// <summary>
        /// Both language lists are null unless assigned; callers must create the list before adding
        /// to it. The format of the strings is not defined here.
        /// </summary>
        [Description("Languages supported")]
        [DataMember(Name = "LangSupported")]
        [Browsable(true)]
        public List<string> LangSupported
        {
            get;
            set;
        }

        [Description("Languages supported with full audio support")]
        [DataMember(Name = "LanguagesSupportedWithFullAudio")]
        [Browsable(true)]
        public List<string> LanguagesSupportedWithFullAudio
        {
            get;
            set;
        }

        [Description("Storage of the electronic documentation such as game manuals and help files")]
        [DataMember(Name = "URLHelpFiles")]
        [Browsable(true)]
        public string URLHelpFiles
        {
            get;
            set;
        }


        [Description("Links to a web-based location for all electronic documentation if the electronic documentation is not directly stored within the database")]
        [DataMember(Name = "URLDocuments")]
        [Browsable(true)]
        public string URLDocuments
        {
            get;
            set;
        }

        [Description("Link to a location for downloading the game installer")]
        [DataMember(Name = "URLGameInstaller")]
        [Browsable(true)]
        public string URLGameInstaller
        {
            get;
            set;
        }

        [Description("Number of players")]
        [DataMember(Name = "NumOfPlayers")]
        [Browsable(true)]
        public int NumOfPlayers
        {
            get;
            set;
        }

        [Description("Online multiplayer")]
        [DataMember(Name = "OnLineMultiplayer")]
        [Browsable(true)]
        public bool OnLineMultiplayer
        {
            get;
            set;
        }

        [Description("Offline multiplayer (mode requiring no internet connection for multi-player gaming)")]
        [DataMember(Name = "OfflineMultiplayer")]
        [Browsable(true)]
        public bool OfflineMultiplayer
        {
            get;
            set;
        }

        /// <summary>
        /// Neither device list prevents duplicates or an UNKNOWN entry, and both are null until
        /// assigned.
        /// </summary>
        [Description("Devices that are supported")]
        [DataMember(Name = "SupportingDevices")]
        [Browsable(true)]
        public List<SupportingDevices_T> SupportingDevices
        {
            get;
            set;
        }

        /// <summary>
        /// This list uses ControlDevices_T, the same type as PreferControlDevice, not
        /// SupportingDevices_T.
        /// </summary>
        [Description("Suggesting Devices")]
        [DataMember(Name = "SuggestingDevices")]
        [Browsable(true)]
        public List<ControlDevices_T> SuggestingDevices
        {
            get;
            set;
        }


        [Description("Ixtelin Core in-game overlay supported")]
        [DataMember(Name = "IxtelinCoreSupported")]
        [Browsable(true)]
        public bool IxtelinCoreSupported
        {
            get;
            set;
        }

        [Description("Ixtelin virtual keyboard supported")]
        [DataMember(Name = "IxtelinVirtualKeyboardSupported")]
        [Browsable(true)]
        public bool IxtelinVirtualKeyboardSupported
        {
            get;
            set;
        }

        [Description("Ixtelin virtual gamepad supported")]
        [DataMember(Name = "IxtelinVirtualGamepadSupported")]
        [Browsable(true)]
        public bool IxtelinVirtualGamepadSupported
        {
            get;
            set;
        }

        /// <summary>
        /// The serialized name is PreferGameModeEnabled while the property is PreferGameModeEnable.
        /// Stored data follows the DataMember Name, so renaming the property leaves the format
        /// unchanged, but changing that Name breaks reading existing data.
        /// </summary>
        [Description("Game Mode enabled")]
        [DataMember(Name = "PreferGameModeEnabled")]
        [Browsable(true)]
        public bool PreferGameModeEnable
        {
            get;
            set;
        }

        [Description("Prefer Dx")]
        [DataMember(Name = "PreferDx")]
        [Browsable(true)]
        public DirectX_T PreferDx
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one device; KEYBOARD_MOUSE counts as a single choice.
        /// </summary>
        [Description("Prefer Control Device")]
        [DataMember(Name = "PreferControlDevice")]
        [Browsable(true)]
        public ControlDevices_T PreferControlDevice
        {
            get;
            set;
        }

        /// <summary>
        /// StartTime and StopTime are plain ints with no stated unit. Nothing here derives
        /// LastSessionDuration from them, so whoever sets them must keep all three in step.
        /// </summary>
        [Description("Start Time")]
        [DataMember(Name = "StartTime")]
        [Browsable(true)]
        public int StartTime
        {
            get;
            set;
        }

        [Description("StopTime")]
        [DataMember(Name = "StopTime")]
        [Browsable(true)]
        public int StopTime
        {
            get;
            set;
        }

        [Description("Last Session Duration")]
        [DataMember(Name = "LastSessionDuration")]
        [Browsable(true)]
        public int LastSessionDuration
        {
            get;
            set;
        }

        /// <summary>
        /// The 30-day, 90-day, 1-year and all-time totals are set independently, and nothing here
        /// aggregates them or enforces that a longer window is at least as large as a shorter one.
        /// Each is capped by int.MaxValue, 2147483647.
        /// </summary>
        [Description("Last 30 days session time total")]
        [DataMember(Name = "Last30DaysSessionTime")]
        [Browsable(true)]
        public int Last30DaysSessionTime
        {
            get;
            set;
        }

        [Description("Last 90 days session time total")]
        [DataMember(Name = "Last90DaysSessionTime")]
        [Browsable(true)]
        public int Last90DaysSessionTime
        {
            get;
            set;
        }

        [Description("Last 1 year session time total")]
        [DataMember(Name = "Last1YearSessionTime")]
        [Browsable(true)]
        public int Last1YearSessionTime
        {
            get;
            set;
        }

        /// <summary>
        /// Like the other totals, AllTimeSessionTime is written only by its setter, so accumulating
        /// it is up to the caller.
        /// </summary>
        [Description("All time session time total")]
        [DataMember(Name = "AllTimeSessionTime")]
        [Browsable(true)]
        public int AllTimeSessionTime
        {
            get;
            set;
        }

        
    }
}
