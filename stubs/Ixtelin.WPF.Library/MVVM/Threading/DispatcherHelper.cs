// Stand-in for Ixtelin.WPF.Library's DispatcherHelper: runs work on the WPF application's dispatcher when there is one and the caller
// is on another thread; with no WPF application (services and tests under Mono) it runs the work directly on the calling thread.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Ixtelin.WPF.Library.MVVM.Threading
{
    public static class DispatcherHelper
    {
        // Looked up by name so that this class loads where PresentationFramework is absent.
        private static readonly PropertyInfo _applicationCurrent = Type.GetType(
            "System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
            false)?.GetProperty("Current", BindingFlags.Public | BindingFlags.Static);

        // Mono's WindowsBase has only the Delegate/object[] forms of Invoke and BeginInvoke.
        private static readonly object[] NoArgs = new object[0];

        /// <summary>The WPF application's dispatcher, else the calling thread's own.</summary>
        public static Dispatcher UIDispatcher
        {
            get { return ApplicationDispatcher() ?? Dispatcher.CurrentDispatcher; }
        }

        public static void Invoke(Action action)
        {
            Dispatcher dispatcher = ApplicationDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action, NoArgs);
            }
        }

        public static Task InvokeAsync(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Action run = () =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            };
            Dispatcher dispatcher = ApplicationDispatcher();
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(run, NoArgs);
            }
            else
            {
                run();
            }
            return done.Task;
        }

        public static void CheckBeginInvokeOnUI(Action action)
        {
            Dispatcher dispatcher = ApplicationDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action, NoArgs);
            }
        }

        private static Dispatcher ApplicationDispatcher()
        {
            var application = _applicationCurrent?.GetValue(null) as DispatcherObject;
            return application?.Dispatcher;
        }
    }
}
