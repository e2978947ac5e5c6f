/*
 * Exposes each application service as a static property that asks the shared KernelLoader kernel
 * for its interface on every read. Nothing is cached here, so whether two reads return the same
 * object depends on the binding scope in the module. The first read of any property runs
 * KernelLoader's static constructor and builds the kernel.
 */
using Ninject;
using Ninject.Modules;

namespace Ixtelin.Evnelia.ViewModel
{
    using Ixtelin.Evnelia.Services.Exceptions;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.Evnelia.Services.SSO;

    public class ServiceLocator
    {
        /// <summary>
        /// 异常服务
        /// </summary>
        public static IExceptionService ExceptionService
        {
            // Ninject's Get throws an activation exception if the kernel has no usable binding for
            // the requested interface.
            get { return KernelLoader.Kernel.Get<IExceptionService>(); }
        }

        /// <summary>
        /// 游戏加速服务
        /// </summary>
        public static IGameBoostService GameBoostService
        {
            get { return KernelLoader.Kernel.Get<IGameBoostService>(); }
        }
        /// <summary>
        /// 进程监控服务
        /// </summary>
        public static IProcessMonitorService ProcessMonitorService
        {
            get { return KernelLoader.Kernel.Get<IProcessMonitorService>(); }
        }

        /// <summary>
        /// 账号服务
        /// </summary>
        public static IAccountService AccountService
        {
            get { return KernelLoader.Kernel.Get<IAccountService>(); }
        }

		/// <summary>
        /// 内存清理服务
        /// </summary>
        public static IDefragService DefragService
        {
            get { return KernelLoader.Kernel.Get<IDefragService>(); }
        }
        /// <summary>
        /// 驱动服务
        /// </summary>
        public static IDriverService DriverService
        {
            get { return KernelLoader.Kernel.Get<IDriverService>(); }
        }    /// <summary>
        /// 诊断服务
        /// </summary>
        public static IDiagnoseService DiagnoseService
        {
            get { return KernelLoader.Kernel.Get<IDiagnoseService>(); }
        }

        /// <summary>
        /// 系统优化服务
        /// </summary>
        public static ITweakService TweakService
        {
            // As with the other getters, reading again resolves again, so callers that need one
            // object across calls should keep the returned reference.
            get { return KernelLoader.Kernel.Get<ITweakService>(); }
        }
    }
}
