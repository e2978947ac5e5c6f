/*
 * Holds one Ninject kernel for the whole process, built once in the static constructor from the
 * IxtelinEvneliaModule bindings and exposed read-only through Kernel.
 */
using Ninject;
using Ninject.Modules;
using Ixtelin.Evnelia.Services.Exceptions;
using Ixtelin.Evnelia.Services.Core;

namespace Ixtelin.Evnelia.ViewModel
{
    public static class KernelLoader
    {
        private static readonly IKernel _kernel;

        public static IKernel Kernel
        {
            get { return _kernel; }
        }
        static KernelLoader()
        {
            if (_kernel == null)
            {
                _kernel = new StandardKernel(new INinjectModule[] { new IxtelinEvneliaModule() });
            }
        }
    }
}
