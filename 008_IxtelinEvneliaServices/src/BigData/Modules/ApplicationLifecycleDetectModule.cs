/*
 * Records application lifecycle events in memory: a single start-up event, plus any number of quit
 * events tagged with the UI they came from. When serialization is requested, it writes the
 * collected list to an Avro file in the module's directory.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class ApplicationLifecycleDetectModule : BaseDetectModule, IApplicationLifecycleDetectModule
    {
        IList<ApplicationLifecycle> _datas = new List<ApplicationLifecycle>();
        /// <summary>
        /// This flag is static, so every instance shares the start-up guard: once any instance
        /// records Startup, later calls on any instance return without adding a record.
        /// </summary>
        static bool IsStarted;
        const string AvroDataFileName = "ApplicationLifecycle.avro";


        public override Task SerializeAvroDataToFileAync()
        {
            // With nothing gathered, this returns an already-completed task, so callers can still
            // await it and no file is written.
            if (_datas.Count == 0) return Task.FromResult<object>(null);
            var avroDataFilePath = Path.Combine(Directory, AvroDataFileName);
            return dcsService.SerializeAvroDataToFileAync(_datas, DCSService.Metas, avroDataFilePath);
        }

        public void Startup(bool isProVersion)
        {
            if (IsStarted) return;
            ApplicationLifecycle data = new ApplicationLifecycle()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Startup,
                UIType = UITypes.Auto,
                IsProVersion = isProVersion,
            };
            _datas.Add(data);
            IsStarted = true;
        }
        /// <summary>
        /// Quit records leave IsProVersion at its default, and unlike Startup they are not limited
        /// to one.
        /// </summary>
        public void QuitViaMainUI()
        {
            ApplicationLifecycle data = new ApplicationLifecycle()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Quit,
                UIType = UITypes.MainUI
            };
            _datas.Add(data);
        }
        public void QuitViaSystray()
        {
            ApplicationLifecycle data = new ApplicationLifecycle()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = ApplicationLifecycleActionTypes.Quit,
                UIType = UITypes.Systray
            };
            _datas.Add(data);
        }
    }
}
