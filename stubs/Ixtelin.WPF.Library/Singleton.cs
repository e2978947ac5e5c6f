// Stand-in for Ixtelin.WPF.Library's Singleton<T>: one lazily made instance per type, built through its (private) parameterless constructor.
using System;
using System.Threading;

namespace Ixtelin.WPF.Library
{
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(
            () => (T)Activator.CreateInstance(typeof(T), true), LazyThreadSafetyMode.ExecutionAndPublication);

        public static T Instance
        {
            get { return _instance.Value; }
        }
    }
}
