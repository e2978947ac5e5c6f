// Stand-in for the maker's common library (Ixtelin.Emily.Common), which no registry serves: its Singleton<T>,
// one lazily made instance per type, built through the type's (private or public) parameterless constructor.
using System;
using System.Threading;

namespace Ixtelin.Emily.Common
{
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(
            () => (T)Activator.CreateInstance(typeof(T), true), LazyThreadSafetyMode.ExecutionAndPublication);

        public static T Instance
        {
            get { return instance.Value; }
        }
    }
}
