/*
 * Wraps a DefragController so callers work with model types and OperateResult values instead of
 * the controller's own types. The constructor initializes the controller with a config file and
 * two callbacks, and throws if that fails, so any existing instance has an initialized module.
 * Item, defrag and stop calls each convert the controller's NativeOperateResult through
 * GetOperateState. StartDefrag also copies the returned statistics and per-file data into a
 * DefragResult. Progress reported by the controller is raised as DefragProgressChanged, and
 * FreeModule releases the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Services.System;
using DefragItem = Ixtelin.Evnelia.Model.Core.DefragItem;
using DefragResult = Ixtelin.Evnelia.Model.Core.DefragResult;
using FragmentFile = Ixtelin.Evnelia.Model.Core.FragmentFile;
using OperateResult = Ixtelin.Evnelia.Model.Core.OperateResult;

namespace Ixtelin.Evnelia.Services.Core
{
    public class DefragService : NativeSDKService, IDefragService
    {
        private readonly DefragController _defragController;
        /// <summary>
        /// Held in a field so the delegate passed to InitModule stays reachable for as long as the
        /// service lives.
        /// </summary>
        private readonly ProgressChangedCallback _progressChangedCallback;

        public event EventHandler<DefragProgressChangedEventArgs> DefragProgressChanged;

        public DefragService()
        {
            // Built by plain concatenation, so a config directory of C:\Cfg gives
            // C:\Cfg\DefragConfig.xml.
            string configPath = ConstantResource.CurrentUserConfigDirectory + @"\DefragConfig.xml";
            _progressChangedCallback = OnProgressChanged;
            _defragController = new DefragController();
            var state = _defragController.InitModule(configPath, _progressChangedCallback, _nativeDllCrashedCallback);
            if (GetOperateState(state) != OperateResult.Success)
            {
                throw new ArgumentException("Init defrag module failed.");
            }
        }

        public OperateResult AddDefragItems(IEnumerable<DefragItem> items)
        {
            var collection = new DefragCollection();
            collection.AddRange(items.Select(i => new Defrag { Name = i.Name, Target = i.Target }));
            return GetOperateState(_defragController.AddDefragItems(collection));
        }

        public OperateResult DeleteDefragItem(DefragItem item)
        {
            // Only Target is sent, so the item to remove is identified by its target, not its
            // name.
            return GetOperateState(_defragController.DeleteDefragItem(item.Target));
        }

        public Tuple<OperateResult, IEnumerable<DefragItem>> GetDefragItems()
        {
            var result = _defragController.GetDefragItems();
            var items = new List<DefragItem>();
            // On failure or a null payload, the caller still gets an empty list, never null,
            // alongside the converted state.
            if (result.Item1 == NativeOperateResult.Success && result.Item2 != null)
            {
                items.AddRange(result.Item2.Select(d => new DefragItem { Name = d.Name, Target = d.Target }));
            }
            return new Tuple<OperateResult, IEnumerable<DefragItem>>(GetOperateState(result.Item1), items);
        }

        public Task<Tuple<OperateResult, IEnumerable<DefragItem>>> GetDefragItemsAsync()
        {
            // Runs the blocking call on a separate task; the result and state match the
            // synchronous version.
            return Task.Factory.StartNew(() => GetDefragItems());
        }

        public Tuple<OperateResult, DefragResult> StartDefrag(DefragItem item)
        {
            var result = _defragController.StartDefrag(item.Target);
            DefragResult defragResult = null;
            // DefragResult stays null unless the controller reports success with a payload, so
            // check the OperateResult before using it.
            if (result.Item1 == NativeOperateResult.Success && result.Item2 != null)
            {
                defragResult = new DefragResult
                {
                    StartAt = result.Item2.StartAt,
                    CompleteAt = result.Item2.CompletedAt,
                    ElapsedTime = result.Item2.ElapsedTime,
                    TotalFiles = result.Item2.TotalFiles,
                    FragmentBefore = result.Item2.FragmentBefore,
                    FragmentAfter = result.Item2.FragmentAfter
                };
                foreach (var file in result.Item2.FragmentFiles)
                {
                    defragResult.FragmentFiles.Add(new FragmentFile
                    {
                        FileName = file.FileName,
                        FileSize = file.FileSize,
                        FragmentsSize = file.FragmentsSize
                    });
                }
            }
            return new Tuple<OperateResult, DefragResult>(GetOperateState(result.Item1), defragResult);
        }

        public Task<Tuple<OperateResult, DefragResult>> StartDefragAsync(DefragItem item)
        {
            return Task.Factory.StartNew(() => StartDefrag(item));
        }

        public OperateResult StopDefrag()
        {
            return GetOperateState(_defragController.StopDefrag());
        }

        public bool CheckIsSSDDevice(string defragPath)
        {
            return _defragController.CheckIsSSDDevice(defragPath);
        }

        public override void FreeModule()
        {
            _defragController.FreeModule();
        }

        private void OnProgressChanged(int progress)
        {
            // Copied to a local first so that an unsubscribe on another thread, between the null
            // check and the call, cannot leave a null handler. The event is raised on whichever
            // thread runs the callback.
            var handler = DefragProgressChanged;
            if (handler != null)
            {
                handler(this, new DefragProgressChangedEventArgs(progress));
            }
        }
    }
}
