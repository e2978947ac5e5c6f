/*
 * Records, in the user's config held in DataRepository, which feature guides (by id) and which
 * feature intros (by program version) have been seen. Each hide call adds its key once and saves
 * only when the list actually changed. The check treats a missing config as every guide hidden.
 */
using System;
using System.Collections.Generic;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// Remembers, in the user's config, which new-feature guides (by id, UserConfig.HiddenFeatureGuideList) and which
    /// new-feature intros (by program version, UserConfig.HiddenFeatureIntroList) the user has already seen.
    /// </summary>
    public class NewFeatureIntroManager
    {
        /// <summary>
        /// One instance for the program; the private constructor prevents others.
        /// </summary>
        private static readonly NewFeatureIntroManager _default = new NewFeatureIntroManager();

        public static NewFeatureIntroManager Default
        {
            get { return _default; }
        }

        private NewFeatureIntroManager()
        {
        }

        public bool GetIsFeatureGuideHidden(int guideId)
        {
            UserConfig userConfig = GetUserConfig();
            // Without a UserConfig every guide counts as hidden, so none is shown; a null list
            // means none is hidden yet.
            return userConfig == null || (userConfig.HiddenFeatureGuideList != null && userConfig.HiddenFeatureGuideList.Contains(guideId));
        }

        public void HiddenFeatureGuide(int guideId)
        {
            UserConfig userConfig = GetUserConfig();
            if (userConfig == null)
            {
                return;
            }
            if (userConfig.HiddenFeatureGuideList == null)
            {
                userConfig.HiddenFeatureGuideList = new List<int>();
            }
            // A repeated id changes nothing and writes nothing.
            if (!userConfig.HiddenFeatureGuideList.Contains(guideId))
            {
                userConfig.HiddenFeatureGuideList.Add(guideId);
                Save(userConfig);
            }
        }

        /// <summary>
        /// The intro of the running version is not shown again.
        /// </summary>
        public void HiddenCurrentFeatureIntro()
        {
            UserConfig userConfig = GetUserConfig();
            AppConfig appConfig = DataRepository.Default.ContainsKey("AppConfig") ? DataRepository.Default["AppConfig"] as AppConfig : null;
            // Needs both configs and a non-empty AppVersion; otherwise nothing is recorded.
            if (userConfig == null || appConfig == null || string.IsNullOrEmpty(appConfig.AppVersion))
            {
                return;
            }
            if (userConfig.HiddenFeatureIntroList == null)
            {
                userConfig.HiddenFeatureIntroList = new List<string>();
            }
            if (!userConfig.HiddenFeatureIntroList.Contains(appConfig.AppVersion))
            {
                userConfig.HiddenFeatureIntroList.Add(appConfig.AppVersion);
                Save(userConfig);
            }
        }

        private static UserConfig GetUserConfig()
        {
            return DataRepository.Default.ContainsKey("UserConfig") ? DataRepository.Default["UserConfig"] as UserConfig : null;
        }

        /// <summary>
        /// async void: callers go on without waiting. A failed save is only logged, and the change
        /// stays in memory.
        /// </summary>
        private static async void Save(UserConfig userConfig)
        {
            try
            {
                await ConfigService.SaveUserConfigAsync(userConfig);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[NewFeatureIntroManager] Save user config failed.\r\n{0}", ex), null, true);
            }
        }
    }
}
