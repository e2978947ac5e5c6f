/*
 * Records window state changes, each tagged with the action and the part of the UI that caused it,
 * and writes them to one Avro file. Each public method maps to a fixed action and UI pair and goes
 * through Add. Add appends a timestamped record and then calls the base class's
 * TrySerializeAvroDataToFileAync.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class WindowDetectModule : BaseDetectModule, IWindowDetectModule, IDetectModule
    {
        private const string WindowAvroFileName = "Window.avro";

        private IList<Window> _windows = new List<Window>();

        /// <summary>
        /// Returns a completed task when no record exists yet; otherwise it hands the whole list,
        /// which nothing here empties, to the service.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            if (_windows.Count > 0)
            {
                return base.dcsService.SerializeAvroDataToFileAync(_windows, DCSService.Metas, Path.Combine(base.Directory, WindowAvroFileName));
            }
            return Task.FromResult<object>(null);
        }

        public void MaximumViaMainUI()
        {
            Add(WindowActionTypes.Maximum, UITypes.MainUI);
        }

        public void NormalSizeViaMainUI()
        {
            Add(WindowActionTypes.Normal, UITypes.MainUI);
        }

        public void HideViaMainUI()
        {
            Add(WindowActionTypes.Hide, UITypes.MainUI);
        }

        public void HideViaAuto()
        {
            Add(WindowActionTypes.Hide, UITypes.Auto);
        }

        public void ShowViaSystray()
        {
            Add(WindowActionTypes.Show, UITypes.Systray);
        }

        public void ShowViaSystrayMinWindow()
        {
            Add(WindowActionTypes.Show, UITypes.SystrayMiniWindow);
        }

        public void ShowViaAuto()
        {
            Add(WindowActionTypes.Show, UITypes.Auto);
        }

        /// <summary>
        /// The callers do not await this, so each public method returns before the write attempt
        /// finishes.
        /// </summary>
        private async void Add(WindowActionTypes actionType, UITypes uiType)
        {
            _windows.Add(new Window { Timestamp = DCSFormater.GetUtcNow(), ActionType = actionType, UIType = uiType });
            await TrySerializeAvroDataToFileAync();
        }
    }
}
