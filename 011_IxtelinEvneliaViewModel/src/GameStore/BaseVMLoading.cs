/*
 * Holds the loading flags for game store view models and two helpers that keep a loading indicator
 * visible for a minimum time. SetLoading and SetLoadingNext record when loading starts. When
 * loading is cleared, they delay the reset until the minimum time has passed, then write the
 * virtual property so that subclass overrides still run.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class BaseVMLoading : SlideBaseViewModel
    {
        public const string IsLoadingPropertyName = "IsLoading";
        private bool isLoading = false;
        public virtual bool IsLoading
        {
            get
            {
                // Reports loading in the designer, so design-time views show the loading state.
                if (IsInDesignMode)
                {
                    return true;
                }
                return isLoading;
            }
            protected set
            {
                if (isLoading == value)
                {
                    return;
                }
                RaisePropertyChanging(IsLoadingPropertyName);
                isLoading = value;
                RaisePropertyChanged(IsLoadingPropertyName);
            }
        }

        public const string IsLoadingNextPropertyName = "IsLoadingNext";
        private bool isLoadingNext = false;
        public virtual bool IsLoadingNext
        {
            get { return isLoadingNext; }
            protected set
            {
                if (isLoadingNext == value)
                {
                    return;
                }
                RaisePropertyChanging(IsLoadingNextPropertyName);
                isLoadingNext = value;
                RaisePropertyChanged(IsLoadingNextPropertyName);
            }
        }
        /// <summary>
        /// Set only by the helpers below. Before any start they hold DateTime.MinValue, so clearing
        /// without a prior start sees a huge duration and does not wait.
        /// </summary>
        DateTime lastLoadNextStartTime;
        DateTime lastLoadStartTime;

        /// <summary>
        /// With the 3000 ms default, if loading began 1200 ms ago, clearing awaits 1800 ms before
        /// IsLoadingNext becomes false. Passing wait = false clears it at once, and starting sets
        /// the flag immediately.
        /// </summary>
        protected async Task SetLoadingNext(bool loading, bool wait = true, int waitMilliseconds = 3000)
        {
            if (loading)
            {
                lastLoadNextStartTime = DateTime.Now;
            }

            if (!loading)
            {
                var duration = DateTime.Now - lastLoadNextStartTime;
                if (duration.TotalMilliseconds < waitMilliseconds && wait)
                {
                    await Task.Delay(waitMilliseconds - (int)duration.TotalMilliseconds);
                }
            }
            IsLoadingNext = loading;
        }

        /// <summary>
        /// Same rule with a 500 ms floor: a clear 200 ms after the start waits 300 ms. The cast
        /// truncates the elapsed milliseconds before subtracting.
        /// </summary>
        protected async Task SetLoading(bool loading, bool wait = true, int waitMilliseconds = 500)
        {
            if (loading)
            {
                lastLoadStartTime = DateTime.Now;
            }

            if (!loading && wait)
            {
                var duration = DateTime.Now - lastLoadStartTime;
                if (duration.TotalMilliseconds < waitMilliseconds)
                {
                    await Task.Delay(waitMilliseconds - (int)duration.TotalMilliseconds);
                }
            }
            IsLoading = loading;
        }
    }
}
