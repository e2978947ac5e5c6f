/*
 * Runs one storyboard on one element and exposes its end as a task whose result says why it ended:
 * completion, removal, element unload or an explicit stop. ExecuteAsync checks its inputs, hooks
 * the storyboard and element events and begins the storyboard as controllable. Whichever ending
 * comes first unhooks the events, calls the optional fill callback and completes the task, while
 * later endings find the task already done and do nothing. Each instance can run only once.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Windows
{
    public class StoryboardExecutor
    {
        /// <summary>
        /// Created by the first ExecuteAsync call; its presence marks the executor as used and its
        /// completed task marks it finished.
        /// </summary>
        private TaskCompletionSource<StoryboardExecuteStates> _taskSrc;

        public FrameworkElement Element { get; set; }

        public Storyboard Storyboard { get; set; }

        /// <summary>
        /// Invoked with the ending state before the storyboard is removed from the element, except
        /// on removal requests, where no removal call follows.
        /// </summary>
        public StoryboardFillAction FillAction { get; set; }

        public Task<StoryboardExecuteStates> ExecuteAsync()
        {
            var element = Element;

            var storyboard = Storyboard;

            if(element == null)
            {
                throw new InvalidOperationException("Element can not be null");
            }

            if(storyboard == null)
            {
                throw new InvalidOperationException("Storyboard can not be null");
            }

            if(!element.IsLoaded)
            {
                throw new InvalidOperationException("Can not execute storyboard before Element loaded");
            }

            if(_taskSrc != null)
            {
                throw new InvalidOperationException("This fuction can only be called once");
            }
          

            _taskSrc = new TaskCompletionSource<StoryboardExecuteStates>();
          
                
            storyboard.Completed += this.OnStoryboardCompleted;
            storyboard.RemoveRequested += this.OnStoryboardRemoveRequested;

            element.Unloaded += this.OnElementUnloaded;

            // Passing true makes the storyboard controllable, which the later Remove call relies
            // on.
            storyboard.Begin(element, true);

            // A forever-repeating storyboard never raises Completed, so the caller gets an already
            // finished Forever result instead; the internal task stays open until Stop or an
            // unload ends it.
            return RepeatBehavior.Equals(RepeatBehavior.Forever, storyboard.RepeatBehavior) ?
                Task.FromResult(StoryboardExecuteStates.Forever) :                
                this._taskSrc.Task;
            
        }

        public void Stop()
        {
            // Does nothing before ExecuteAsync or after an ending has been recorded.
            if(_taskSrc != null && !IsCompleted())
            {
                RemoveEventHandler();
                RaiseFillAction(StoryboardExecuteStates.Stoped);
                RemoveStoryboard();
                CompleteTask(StoryboardExecuteStates.Stoped);
            }           
        }

        public bool IsCompleted()
        {
            return _taskSrc != null && _taskSrc.Task.IsCompleted;
        }
        
        private void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            if (!IsCompleted())
            {
                RemoveEventHandler();
                RaiseFillAction(StoryboardExecuteStates.ElementUnloaded);
                RemoveStoryboard();
                CompleteTask(StoryboardExecuteStates.ElementUnloaded);
            }
        }
        
        private void OnStoryboardRemoveRequested(object sender, EventArgs e)
        {
            if (!IsCompleted())
            {
                RemoveEventHandler();
                RaiseFillAction(StoryboardExecuteStates.StoryboardRemoved);                
                // Unlike the other endings, this path does not call Remove on the storyboard.
                CompleteTask(StoryboardExecuteStates.StoryboardRemoved);
            }
        }
        
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            if (!IsCompleted())
            {
                RemoveEventHandler();
                RaiseFillAction(StoryboardExecuteStates.Completed);
                RemoveStoryboard();
                CompleteTask(StoryboardExecuteStates.Completed);
            }
        }

        private void RemoveStoryboard()
        {
            this.Storyboard.Remove(this.Element);
        }

        private void RemoveEventHandler()
        {
            var element = Element;

            var storyboard = Storyboard;

            storyboard.Completed -= this.OnStoryboardCompleted;
            storyboard.RemoveRequested -= this.OnStoryboardRemoveRequested;

            element.Unloaded -= this.OnElementUnloaded;
        }


        private void CompleteTask(StoryboardExecuteStates state)
        {
            // SetResult runs after cleanup, so continuations see the events already unhooked; the
            // IsCompleted checks keep it from being called twice.
            _taskSrc.SetResult(state);
        }

        private void RaiseFillAction(StoryboardExecuteStates state)
        {
            var action = FillAction;

            if(action != null)
            {
                action(this, state);
            }
        }
    }
}
