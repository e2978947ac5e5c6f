/*
 * Keeps an in-memory list of owned games, unique by game ID, and tells subscribers when a game
 * enters or leaves it. Each change locks the list, and the matching event is raised only after the
 * lock is released, always carrying a single game. The added and removed subscriber lists each
 * have their own lock, and entries whose targets were collected are pruned on every raise or
 * removal. RemoveOwnedGame first records the change with the store and drops the game locally only
 * after the store reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services.GameStore;

namespace Ixtelin.Evnelia.Services.Games
{
    /// <summary>
    ///     Games of the store that the user owns but has not installed. The store pages mark a game owned or not owned
    ///     here; the pages that show such games listen, through weak handlers, for games added and removed.
    /// </summary>
    public class NotInstalledGameService
    {
        /// <summary>
        /// Shared instance; the class declares no constructor, so other instances, each with its
        /// own list and handlers, can still be created.
        /// </summary>
        private static readonly NotInstalledGameService _default = new NotInstalledGameService();

        private readonly List<Game> _games = new List<Game>();
        private readonly List<WeakHandler> _addedHandlers = new List<WeakHandler>();
        private readonly List<WeakHandler> _removedHandlers = new List<WeakHandler>();

        public static NotInstalledGameService Default
        {
            get { return _default; }
        }

        public Game GetNotInstalledGame(int id)
        {
            lock (_games)
                return _games.FirstOrDefault(p => p.ID == id);
        }

        public void AddOwnedGameOnLocal(Game game)
        {
            if (game == null)
                return;
            lock (_games)
            {
                // A game whose ID is already present is ignored and raises no event, even when it
                // is a different object.
                if (_games.Any(p => p.ID == game.ID))
                    return;
                _games.Add(game);
            }
            // Raised outside the lock, so subscribers' code never runs while the list is locked.
            Raise(_addedHandlers, game);
        }

        public void RemoveOwnedGameOnLocal(Game game)
        {
            if (game == null)
                return;
            Game removed;
            lock (_games)
            {
                // Matching is by ID, so the event carries the stored instance, which may be a
                // different object from the argument.
                removed = _games.FirstOrDefault(p => p.ID == game.ID);
                if (removed == null)
                    return;
                _games.Remove(removed);
            }
            Raise(_removedHandlers, removed);
        }

        /// <summary>Tells the store the user no longer owns the game, then drops it here.</summary>
        public async Task RemoveOwnedGame(Game game)
        {
            // A new client is built on every call.
            IGameStoreClientEx client = new GameStoreClientEx(new Ixtelin.Evnelia.Services.SSO.AccountService());
            IGameStoreResponse response = await client.SetGameMarkAsync(game.ID, game.IsInterested, false);
            // On a failed status nothing changes locally, and the exception message carries the
            // game ID and the status.
            if (response.Status != GameStoreResponseStatuses.Success)
                throw new InvalidOperationException(string.Format("[NotInstalledGameService] remove owned game {0} failed: {1}", game.ID, response.Status));
            // The flags are cleared on the passed object only; a stored instance with the same ID
            // keeps its own flags.
            game.IsUserOwned = game.IsAlreadyOwn = false;
            RemoveOwnedGameOnLocal(game);
        }

        public void AddWeakNotInstalledGamesAddedHandler(EventHandler<NotInstalledGamesArgs> handler)
        {
            Add(_addedHandlers, handler);
        }

        public void RemoveWeakNotInstalledGamesAddedHandler(EventHandler<NotInstalledGamesArgs> handler)
        {
            Remove(_addedHandlers, handler);
        }

        public void AddWeakNotInstalledGamesRemovedHandler(EventHandler<NotInstalledGamesArgs> handler)
        {
            Add(_removedHandlers, handler);
        }

        public void RemoveWeakNotInstalledGamesRemovedHandler(EventHandler<NotInstalledGamesArgs> handler)
        {
            Remove(_removedHandlers, handler);
        }

        /// <summary>
        /// Duplicates are not checked, so a handler added twice is called twice for each event.
        /// </summary>
        private static void Add(List<WeakHandler> handlers, EventHandler<NotInstalledGamesArgs> handler)
        {
            if (handler == null)
                return;
            lock (handlers)
                handlers.Add(new WeakHandler(handler));
        }

        private static void Remove(List<WeakHandler> handlers, EventHandler<NotInstalledGamesArgs> handler)
        {
            // Removes every entry for this handler at once, and prunes entries whose targets were
            // collected.
            lock (handlers)
                handlers.RemoveAll(p => !p.IsAlive || p.Is(handler));
        }

        private void Raise(List<WeakHandler> handlers, Game game)
        {
            WeakHandler[] copy;
            lock (handlers)
            {
                // The copy lets handlers subscribe or unsubscribe during the loop without changing
                // the list being enumerated.
                handlers.RemoveAll(p => !p.IsAlive);
                copy = handlers.ToArray();
            }
            var args = new NotInstalledGamesArgs(new[] { game });
            // An exception from one handler stops the remaining handlers for this event.
            foreach (WeakHandler handler in copy)
                handler.Invoke(this, args);
        }

        /// <summary>A handler that does not keep its target alive.</summary>
        private class WeakHandler
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly EventHandler<NotInstalledGamesArgs> _static;

            /// <summary>
            /// A delegate without a target, such as one for a static method, is kept as it is; for
            /// the others only the target is held weakly, and the method is kept for a reflection
            /// call. The subscriber must keep that target alive for the handler to go on firing.
            /// </summary>
            public WeakHandler(EventHandler<NotInstalledGamesArgs> handler)
            {
                if (handler.Target == null)
                    _static = handler;
                else
                    _target = new WeakReference(handler.Target);
                _method = handler.Method;
            }

            public bool IsAlive
            {
                get { return _static != null || _target.IsAlive; }
            }

            public bool Is(EventHandler<NotInstalledGamesArgs> handler)
            {
                // Equal when the methods match and either both are static or the live target is
                // the same object as the handler's.
                return _method == handler.Method && (_static != null ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target));
            }

            public void Invoke(object sender, NotInstalledGamesArgs args)
            {
                if (_static != null)
                {
                    _static(sender, args);
                    return;
                }
                object target = _target.Target;
                // A target collected since the last prune is skipped silently; an exception thrown
                // by an instance handler arrives wrapped in TargetInvocationException.
                if (target != null)
                    _method.Invoke(target, new object[] { sender, args });
            }
        }
    }

    public class NotInstalledGamesArgs : EventArgs
    {
        public NotInstalledGamesArgs(IEnumerable<Game> games)
        {
            // The games are copied, so later changes to the passed sequence do not show up in
            // Games.
            Games = games.ToList();
        }

        public IList<Game> Games { get; private set; }
    }
}
