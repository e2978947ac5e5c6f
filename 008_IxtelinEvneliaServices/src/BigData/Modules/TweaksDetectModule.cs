/*
 * Records tweak actions (optimize, import, export and two kinds of revert) as Tweaks models in one
 * in-memory list, and writes that list to Tweaks.avro under the base module's Directory. Every
 * public action method calls AddModel with its action type, and AddModel timestamps and appends
 * the entry, then awaits the base class's TrySerializeAvroDataToFileAync.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;            

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal class TweaksDetectModule : BaseDetectModule, ITweaksDetectModule
    {
        #region Fields

        private const string TweaksAvroFileName = @"Tweaks.avro";

        #region Caches

        private IList<Tweaks> tweaks = new List<Tweaks>();

        #endregion

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// An empty cache returns a completed task and writes no file. Otherwise the whole list
        /// goes to dcsService in one write, using the shared DCSService.Metas.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            if (tweaks.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            var tweaksAvroFilePath = Path.Combine(Directory, TweaksAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(tweaks, DCSService.Metas, tweaksAvroFilePath);
        }

        /// <summary>
        /// True records CustomOptimized and false records RecommendedOptimized.
        /// </summary>
        public void Optimize(bool isCustom)
        {
            if (isCustom)
            {
                AddModel(TweaksActionTypes.CustomOptimized);
            }
            else
            {
                AddModel(TweaksActionTypes.RecommendedOptimized);
            }
        }

        public void ImportTweaks()
        {
            AddModel(TweaksActionTypes.Import);
        }

        public void ExportTweaks()
        {
            AddModel(TweaksActionTypes.Export);
        }

        public void RevertToWindowsDefault()
        {
            AddModel(TweaksActionTypes.RevertToWindowsDefault);
        }

        public void RevertToIxtelinDefault()
        {
            AddModel(TweaksActionTypes.RevertToIxtelinDefault);
        }

        #endregion

        #region Private

        /// <summary>
        /// The shared path for every public action; the timestamp comes from DCSFormater.GetUtcNow
        /// when the entry is created.
        /// </summary>
        private async void AddModel(TweaksActionTypes tweaksActionTypes)
        {
            var model = new Tweaks()
                      {
                          ActionType = tweaksActionTypes,
                          Timestamp = DCSFormater.GetUtcNow()
                      };
            tweaks.Add(model);
            await TrySerializeAvroDataToFileAync();
        }

        #endregion

        #endregion

    }
}
