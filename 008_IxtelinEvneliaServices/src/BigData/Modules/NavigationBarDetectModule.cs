/*
 * Records navigation between first- and second-level pages as page-name pairs and writes them to
 * an Avro file. Pages arrive as enum values typed as object. At construction, the module builds a
 * cache mapping "enum type full name.value" keys to upper-cased titles read from the English
 * resource dictionary. PageChanged turns each enum into its cached title, falling back to the
 * enum's own name. A failure while loading is logged and keeps whatever entries were added before
 * it, so lookups for the remaining values fall back to enum names.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class NavigationBarDetectModule : BaseDetectModule, INavigationBarDetectModule
    {
        private const string NavigationBarAvroFileName = "NavigationBar.avro";

        private IList<NavigationBar> _navigationBarDatas = new List<NavigationBar>();
        /// <summary>
        /// Keys combine the enum type's full name with the value name. Values with the same name in
        /// different enums, such as MainNavigationType.VR and SettingNavigationType.VR, therefore
        /// get separate entries.
        /// </summary>
        private Dictionary<string, string> _pageNameCache = new Dictionary<string, string>();

        public NavigationBarDetectModule()
        {
            try
            {
                // Catching here keeps a resource that fails to load, or a repeated key, from
                // failing construction.
                LoadPageName();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("[NavigationBarDetectModule] LoadPageName failed.\r\n" + ex, null, true);
            }
        }

        public override global::System.Threading.Tasks.Task SerializeAvroDataToFileAync()
        {
            // An empty list yields an already-completed task and no file.
            if (_navigationBarDatas.Count <= 0) return Task.FromResult<object>(null);
            var avroDataFilePath = Path.Combine(Directory, NavigationBarAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_navigationBarDatas, DCSService.Metas, avroDataFilePath);
        }

        public void PageChanged(object firstLevelPage, object secondLevelPage)
        {
            // Either page may be null, which gives an empty name for that level; for example, a
            // null second-level page records the first-level title with an empty second level.
            var firstLevel = GetPageName(firstLevelPage);
            var secondLevel = GetPageName(secondLevelPage);
            NavigationBar navigation = new NavigationBar()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                FirstLevelPage = firstLevel,
                SecondLevelPage = secondLevel,
                ActionType = NavigationBarActionTypes.CurrentPageChanged
            };
            _navigationBarDatas.Add(navigation);
        }

        private string GetPageName(object pageEnum)
        {
            if (pageEnum == null) return string.Empty;

            var pageType = pageEnum.GetType();
            // This key format must match the one in AddPageName, or every lookup misses. For
            // example, GamesNavigationType.MyGames gives the full type name of GamesNavigationType
            // followed by ".MyGames".
            string key = $"{pageType.FullName}.{pageEnum}";
            if (_pageNameCache.ContainsKey(key))
            {
                var name = _pageNameCache[key];
                // An empty cached name (resource present but blank or not a string) falls back to
                // the enum name, as does any value that was never cached.
                return string.IsNullOrEmpty(name) ? pageEnum.ToString() : name;
            }
            return pageEnum.ToString();
        }

        private void LoadPageName()
        {
            // The English dictionary is loaded regardless of the current UI language, so recorded
            // titles are the same in every locale. LoadComponent can throw, and the constructor
            // catches it. A result that is not a ResourceDictionary leaves the cache empty.
            ResourceDictionary resourceDic = Application.LoadComponent(new Uri("/Resources/Langs/LangResource.en.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            if (resourceDic == null) return;

            //MainNavigationType
            AddPageName(MainNavigationType.Games, resourceDic, "MainNavigation_Games");
            AddPageName(MainNavigationType.GameCast, resourceDic, "GameCast_GameCast_upper");
            AddPageName(MainNavigationType.Utilities, resourceDic, "MainNavigation_Utilities");
            AddPageName(MainNavigationType.GameStore, resourceDic, "MainNavigation_GameStore");
            AddPageName(MainNavigationType.VR, resourceDic, "MainNavigation_VR");
            AddPageName(MainNavigationType.Settings, resourceDic, "Settings_Settings");
            //GamesNavigationType
            AddPageName(GamesNavigationType.MyGames, resourceDic, "Games_MyGames_upper");
            AddPageName(GamesNavigationType.SyncSaveGames, resourceDic, "SaveGames_SyncTipCaption");
            //GameCastNavigationTypes
            AddPageName(GameCastNavigationTypes.InGame, resourceDic, "GameCast_InGame_upper");
            AddPageName(GameCastNavigationTypes.Recordings, resourceDic, "GameCast_Recordings_upper");
            AddPageName(GameCastNavigationTypes.ShortcutKeys, resourceDic, "GameCast_ShortcutKeys_upper");
            //UtilitiesNavigationType
            AddPageName(UtilitiesNavigationType.Boost, resourceDic, "UtilitiesNavigation_Boost");
            AddPageName(UtilitiesNavigationType.Diagnose, resourceDic, "UtilitiesNavigation_Diagnose");
            AddPageName(UtilitiesNavigationType.Tweak, resourceDic, "UtilitiesNavigation_Tweak");
            AddPageName(UtilitiesNavigationType.Defrag, resourceDic, "UtilitiesNavigation_Defrag");
            //GameStoreNavigationType
            AddPageName(GameStoreNavigationType.Latest, resourceDic, "GameStore_LatestDeals");
            AddPageName(GameStoreNavigationType.AllGames, resourceDic, "GameStore_ALLGames");
            AddPageName(GameStoreNavigationType.Promotions, resourceDic, "GameStore_Exclusives");
            AddPageName(GameStoreNavigationType.Recommended, resourceDic, "GameStore_Recommended_upper");
            AddPageName(GameStoreNavigationType.WishList, resourceDic, "GameStore_WishList");
            //VRNavigationType
            AddPageName(VRNavigationType.Featured, resourceDic, "VR_Featured");
            AddPageName(VRNavigationType.AllVR, resourceDic, "VR_AllVR");
            AddPageName(VRNavigationType.Guide, resourceDic, "VR_Guide");
            //SettingNavigationType
            AddPageName(SettingNavigationType.General, resourceDic, "Settings_General");
            AddPageName(SettingNavigationType.GameLogins, resourceDic, "ClientManager_GameClients_upper");
            // Wishlist under settings reuses the GameStore title, and VR reuses the main VR title;
            // the keys stay distinct because the enum types differ.
            AddPageName(SettingNavigationType.Wishlist, resourceDic, "MainNavigation_GameStore");
            AddPageName(SettingNavigationType.VR, resourceDic, "MainNavigation_VR");
            AddPageName(SettingNavigationType.Accounts, resourceDic, "Settings_Accounts");
            AddPageName(SettingNavigationType.Profile, resourceDic, "Settings_Profile");
            AddPageName(SettingNavigationType.Feedback, resourceDic, "FeedBackTitle");
            AddPageName(SettingNavigationType.About, resourceDic, "Settings_About");
        }

        private void AddPageName(object pageEnum, ResourceDictionary resourceDic, string resourceKey)
        {
            var pageType = pageEnum.GetType();
            string key = $"{pageType.FullName}.{pageEnum}";
            if (resourceDic.Contains(resourceKey))
            {
                var name = resourceDic[resourceKey] as string;
                // Titles are upper-cased culture-invariantly; for example, a resource value
                // "Games" is cached as "GAMES". A blank or non-string value is cached as empty.
                name = string.IsNullOrEmpty(name) ? string.Empty : name.ToUpperInvariant();
                // Dictionary.Add throws on a repeated key, so each enum value can be registered
                // only once.
                _pageNameCache.Add(key, name);
            }
            else
            {
                // When the resource key is missing, the enum name itself is cached, for example
                // "Boost", and it is not upper-cased.
                _pageNameCache.Add(key, pageEnum.ToString());
            }
        }
    }
}
