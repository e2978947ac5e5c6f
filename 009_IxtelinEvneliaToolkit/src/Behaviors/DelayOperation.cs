using System;
using System.Windows.Threading;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    /// <summary>
    /// Runs an action once on the UI thread after a delay (milliseconds), counted from Begin.
    /// </summary>
    public class DelayOperation
    {
        private readonly DispatcherTimer _timer;

        private DelayOperation(Action action, int delay)
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(delay) };
            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                action();
            };
        }

        public static DelayOperation CreateDelayer(Action action, int delay)
        {
            return new DelayOperation(action, delay);
        }

        public void Begin()
        {
            _timer.Stop();
            _timer.Start();
        }
    }
}
