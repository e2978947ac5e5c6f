/*
 * Adapts a native boost controller to the service model. The constructor initializes the
 * controller with the config directory, a progress callback and the inherited crash callback, and
 * throws if that fails. Each later call forwards to the controller and maps its native status
 * through GetOperateState; list queries also copy the native process, service and other records
 * into model objects. The Async methods run the same synchronous calls inside
 * Task.Factory.StartNew. Progress from the controller comes back through OnBoostProgressChanged
 * and is re-raised as BoostProgressChanged, and FreeModule releases the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.System;

namespace Ixtelin.Evnelia.Services.Core
{
    public class GameBoostService : NativeSDKService, IGameBoostService
    {
        private readonly BoostController _boostController;
        /// <summary>
        /// Kept in a field, like the base class's crash callback, so the delegate handed to
        /// InitModule stays referenced for as long as this service is.
        /// </summary>
        private readonly BoostProgressChangedCallback _boostProgressChangedCallback;

        public event EventHandler<BoostProgressChangedEventArgs> BoostProgressChanged;

        public GameBoostService()
        {
            // Both callbacks must exist before InitModule; _nativeDllCrashedCallback is already
            // set because the base constructor runs before this body.
            _boostProgressChangedCallback = OnBoostProgressChanged;
            _boostController = new BoostController();
            var state = _boostController.InitModule(ConstantResource.ConfigDirectory, _boostProgressChangedCallback, _nativeDllCrashedCallback);
            // Any result other than Success, including a native value that maps to Unknown, aborts
            // construction, so a caller never holds an instance whose module failed to initialize.
            if (GetOperateState(state) != Model.Core.OperateResult.Success)
            {
                throw new ArgumentException("Init boost module failed.");
            }
        }

        public Model.Core.OperateResult ChangeConfigInfo(string currentUserConfigDir, bool autoMode)
        {
            return GetOperateState(_boostController.ChangeConfigInfo(currentUserConfigDir, autoMode));
        }

        public Tuple<Model.Core.OperateResult, BoostState> StartBoost()
        {
            return ToBoostResult(_boostController.StartBoost());
        }

        public Task<Tuple<Model.Core.OperateResult, BoostState>> StartBoostAsync()
        {
            // The task returns the same tuple StartBoost would; the native call blocks that task
            // rather than the caller.
            return Task.Factory.StartNew(() => StartBoost());
        }

        public Tuple<Model.Core.OperateResult, BoostState> RestoreFromBoost()
        {
            return ToBoostResult(_boostController.RestoreFromBoost());
        }

        public Task<Tuple<Model.Core.OperateResult, BoostState>> RestoreFromBoostAsync()
        {
            return Task.Factory.StartNew(() => RestoreFromBoost());
        }

        public void StopBoost()
        {
            _boostController.StopBoost();
        }

        public bool CheckIsBoosted()
        {
            return _boostController.CheckIsBoosted();
        }

        public Tuple<Model.Core.OperateResult, IEnumerable<BoostProcess>> GetProcesses()
        {
            // Item1 is the native status and Item2 the native list; a null list still yields an
            // empty sequence, so (Success, null) becomes (Success, []).
            var result = _boostController.GetProcesses();
            var processes = new List<BoostProcess>();
            if (result.Item2 != null)
            {
                // Each native record is copied field by field into a new BoostProcess, so callers
                // get model objects rather than native ones.
                processes.AddRange(result.Item2.Select(p => new BoostProcess
                {
                    Name = p.Name,
                    Description = p.Description,
                    NeedBoost = p.NeedBoost,
                    FilePath = p.FilePath,
                    Pid = p.Pid,
                    ParentPid = p.ParentPid,
                    CpuUsage = p.CpuUsage,
                    MemUsage = p.MemUsage,
                    BlackList = p.BlackList
                }));
            }
            return new Tuple<Model.Core.OperateResult, IEnumerable<BoostProcess>>(GetOperateState(result.Item1), processes);
        }

        public Task<Tuple<Model.Core.OperateResult, IEnumerable<BoostProcess>>> GetProcessesAsync()
        {
            return Task.Factory.StartNew(() => GetProcesses());
        }

        public Tuple<Model.Core.OperateResult, IEnumerable<BoostService>> GetServices()
        {
            var result = _boostController.GetServices();
            var services = new List<BoostService>();
            if (result.Item2 != null)
            {
                services.AddRange(result.Item2.Select(s => new BoostService
                {
                    Name = s.Name,
                    Description = s.Description,
                    NeedBoost = s.NeedBoost,
                    IsThirdService = s.IsThirdService
                }));
            }
            return new Tuple<Model.Core.OperateResult, IEnumerable<BoostService>>(GetOperateState(result.Item1), services);
        }

        public Task<Tuple<Model.Core.OperateResult, IEnumerable<BoostService>>> GetServicesAsync()
        {
            return Task.Factory.StartNew(() => GetServices());
        }

        public Tuple<Model.Core.OperateResult, IEnumerable<BoostOther>> GetOthers()
        {
            var result = _boostController.GetOthers();
            var others = new List<BoostOther>();
            if (result.Item2 != null)
            {
                others.AddRange(result.Item2.Select(o => new BoostOther { ID = o.ID, Name = o.Name, Description = o.Description, NeedBoost = o.NeedBoost }));
            }
            return new Tuple<Model.Core.OperateResult, IEnumerable<BoostOther>>(GetOperateState(result.Item1), others);
        }

        public Task<Tuple<Model.Core.OperateResult, IEnumerable<BoostOther>>> GetOthersAsync()
        {
            return Task.Factory.StartNew(() => GetOthers());
        }

        public Model.Core.OperateResult SetProcessStatus(BoostProcess process)
        {
            // process must be non-null; the controller is given its Name together with its
            // BlackList and NeedBoost flags.
            return GetOperateState(_boostController.SetProcessStatus(process.Name, process.BlackList, process.NeedBoost));
        }

        public Model.Core.OperateResult SetServiceStatus(BoostService service)
        {
            return GetOperateState(_boostController.SetServiceStatus(service.Name, service.IsThirdService, service.NeedBoost));
        }

        public Model.Core.OperateResult SetOtherStatus(BoostOther other)
        {
            // Others are addressed by their ID converted to a string rather than by name.
            return GetOperateState(_boostController.SetOtherStatus(other.ID.ToString(), other.NeedBoost));
        }

        public override void FreeModule()
        {
            _boostController.ReleaseModel();
        }

        private Tuple<Model.Core.OperateResult, BoostState> ToBoostResult(Tuple<NativeOperateResult, NativeBoostState> result)
        {
            // BoostState is cast through int, so it relies on the native and model enums sharing
            // numeric values; unlike GetOperateState, an unmatched value is passed through rather
            // than replaced by a fallback.
            return new Tuple<Model.Core.OperateResult, BoostState>(GetOperateState(result.Item1), (BoostState)(int)result.Item2);
        }

        private void OnBoostProgressChanged(int mainProgress, int currentFreedRAM, int currentOptimizedProcessesCount,
            int totalOptimizedProcessesCount, int currentSuspendedProcessesCount, int totalSuspendedProcessesCount)
        {
            // Copying the event to a local first means a subscriber removed after the null check
            // cannot cause a null invocation; handlers run synchronously on whatever thread
            // invokes the callback.
            var handler = BoostProgressChanged;
            if (handler != null)
            {
                handler(this, new BoostProgressChangedEventArgs(mainProgress, currentFreedRAM, currentOptimizedProcessesCount,
                    totalOptimizedProcessesCount, currentSuspendedProcessesCount, totalSuspendedProcessesCount));
            }
        }
    }
}
