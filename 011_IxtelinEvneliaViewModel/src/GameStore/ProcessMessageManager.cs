/*
 * Counts, per token string, how many processes are running and relays each step as a
 * ProcessMessage through Messenger.Default under that token. The static SendBegin, SendSuccess and
 * SendFailed all go through the one default instance, so every caller shares the same counts. A
 * Begin adds one and any other status takes one off, never going below zero. IsProcessing reads
 * the count under the same lock Send writes it under. Watch keeps one watcher object per token, so
 * a second Watch on a token replaces the first handler.
 */
using System;
using System.Collections.Generic;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// A step of a process that view models run under a token (begin, success, failed), with an optional message for the user.
    /// </summary>
    public class ProcessMessage
    {
        public string Token { get; set; }

        public ProcessMessageStatuses Status { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Counts the processes running under each token: view models send begin and success/failed, the views watch a
    /// token to show a busy indicator while any process under it runs.
    /// </summary>
    public class ProcessMessageManager
    {
        private static readonly ProcessMessageManager _default = new ProcessMessageManager();
        /// <summary>
        /// Running count per token; an entry that drops to zero stays in the dictionary at zero.
        /// </summary>
        private readonly Dictionary<string, int> _processing = new Dictionary<string, int>();
        /// <summary>
        /// One recipient object per token, so Unwatch can unregister just that token's handler from
        /// the Messenger.
        /// </summary>
        private readonly Dictionary<string, object> _watchers = new Dictionary<string, object>();

        public static ProcessMessageManager Default
        {
            get { return _default; }
        }

        public static void SendBegin(string token, string message = null)
        {
            _default.Send(token, ProcessMessageStatuses.Begin, message);
        }

        public static void SendSuccess(string token, string message = null)
        {
            _default.Send(token, ProcessMessageStatuses.Success, message);
        }

        public static void SendFailed(string token, string message = null)
        {
            _default.Send(token, ProcessMessageStatuses.Failed, message);
        }

        public bool IsProcessing(string token)
        {
            lock (_processing)
            {
                int count;
                // A null token, or one that was never sent, counts as not processing.
                return token != null && _processing.TryGetValue(token, out count) && count > 0;
            }
        }

        public void Watch(string token, Action<ProcessMessage> action)
        {
            // Removes any earlier handler on the token first, so at most one handler per token
            // stays registered through this manager.
            Unwatch(token);
            var watcher = new object();
            lock (_watchers)
                _watchers[token] = watcher;
            Messenger.Default.Register<ProcessMessage>(watcher, token, action);
        }

        public void Unwatch(string token)
        {
            object watcher;
            lock (_watchers)
            {
                if (!_watchers.TryGetValue(token, out watcher))
                    return;
                _watchers.Remove(token);
            }
            // The entry is already gone by now, so a second Unwatch on the same token returns
            // early.
            Messenger.Default.Unregister(watcher);
        }

        private void Send(string token, ProcessMessageStatuses status, string message)
        {
            // Null tokens are neither counted nor sent.
            if (token == null)
                return;

            lock (_processing)
            {
                int count;
                _processing.TryGetValue(token, out count);
                // Example: Begin, Begin, Success leaves 1; a Failed on a count of 0 stays at 0
                // instead of going negative.
                count = status == ProcessMessageStatuses.Begin ? count + 1 : Math.Max(0, count - 1);
                _processing[token] = count;
            }

            // Sent only after the count is updated and the lock released.
            Messenger.Default.Send(new ProcessMessage { Token = token, Status = status, Message = message }, token);
        }
    }
}
