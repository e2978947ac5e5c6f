/*
 * Hosts one piece of content and animates the swap whenever Content changes, using two
 * ContentPresenter template parts that take turns holding the outgoing and incoming content. A
 * change flows from the Content property callback into OnInnerContentChanged. That method picks
 * which presenter is old and which is new, raises ContentChanging (a handler can cancel, which
 * restores the old value), and then either swaps instantly or calls StartTransition.
 * StartTransition begins the out and in storyboards, chosen by IsInverse, either together or one
 * after the other as IsInOutSimultaneously says; their Completed handlers set two completion
 * flags, and whichever finishes last calls EndTransition. EndTransition detaches the handlers,
 * removes the storyboards, raises ContentTransitionCompleted and empties and hides the old
 * presenter, and the four transition properties may only change while both flags are true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Represents a control that has a content with a transition when content is changed.
    /// </summary>
    [TemplatePart(Name = Part_SwapContentPresenter1Name, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = Part_SwapContentPresenter2Name, Type = typeof(ContentPresenter))]
    public class TransitionContentControl : Control
    {
        #region Parts
        /// <summary>
        /// The first swap content host.
        /// </summary>
        protected const string Part_SwapContentPresenter1Name = "PART_SwapContentPresenter1";

        /// <summary>
        /// The second swap content host.
        /// </summary>
        protected const string Part_SwapContentPresenter2Name = "PART_SwapContentPresenter2";
        #endregion

        #region Field
        /// <summary>
        /// Working copies of the four transition properties, kept in step by their change
        /// callbacks; StartTransition reads these fields, not the dependency properties, and a
        /// frozen value is stored here as a clone.
        /// </summary>
        private Storyboard _inTransition;
        private Storyboard _outTransition;
        private Storyboard _inverseInTransition;
        private Storyboard _inverseOutTransition;

        /// <summary>
        /// The pair chosen by StartTransition for the current swap; non-null only while a swap is
        /// animating, and reset to null by EndTransition after it detaches their Completed
        /// handlers.
        /// </summary>
        private Storyboard _oldTransition;
        private Storyboard _newTransition;

        /// <summary>
        /// Which template part plays the outgoing and which the incoming role for the current
        /// change; assigned in OnInnerContentChanged and cleared once the swap ends or is
        /// cancelled.
        /// </summary>
        private ContentPresenter _oldContentPresenter;
        private ContentPresenter _newContentPresenter;

        /// <summary>
        /// Set while a cancelled change writes the old value back into Content, so the re-entrant
        /// property callback returns at once instead of starting another swap.
        /// </summary>
        private bool _isContentRestore;
        #endregion

        #region Event
        /// <summary>
        /// Event is fired when content is changing.
        /// </summary>
        public event EventHandler<TransitionContentChangingArgs> ContentChanging;

        /// <summary>
        /// Raises the <see cref="E:ContentChanging"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Ixtelin.Evnelia.Toolkit.Controls.TransitionContentChangingArgs"/> instance containing the event data.</param>
        protected virtual void RaiseContentChanging(TransitionContentChangingArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = ContentChanging;
            if (handler != null)
            {
                // Handlers run synchronously, so a handler that sets IsCancel is seen by
                // OnInnerContentChanged as soon as this returns.
                handler(this, e);
            }
        }

        /// <summary>
        /// Event is fired when content changed transition completed.
        /// </summary>
        public event EventHandler<TransitionContentChangedArgs> ContentTransitionCompleted;

        /// <summary>
        /// Raises the <see cref="E:ContentTransitionCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Ixtelin.Evnelia.Toolkit.Controls.TransitionContentChangedArgs"/> instance containing the event data.</param>
        protected virtual void RaiseContentTransitionCompleted(TransitionContentChangedArgs e)
        {
            // Same local-copy pattern as RaiseContentChanging.
            var handler = ContentTransitionCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Builds the completed-event data from two presenters; each visual root is the presenter's
        /// first visual child, or null when the host is null or has no child yet.
        /// </summary>
        private void RaiseContentTransitionCompleted(
            object oldValue, ContentPresenter oldContentHost,
            object newValue, ContentPresenter newContentHost)
        {
            DependencyObject oldVisualRoot = null;
            if (oldContentHost != null && VisualTreeHelper.GetChildrenCount(oldContentHost) > 0)
            {
                oldVisualRoot = VisualTreeHelper.GetChild(oldContentHost, 0);
            }

            DependencyObject newVisualRoot = null;
            if (newContentHost != null && VisualTreeHelper.GetChildrenCount(newContentHost) > 0)
            {
                newVisualRoot = VisualTreeHelper.GetChild(newContentHost, 0);
            }

            // The content values come from the caller rather than from the hosts, because on the
            // instant-swap path the old host has already been emptied.
            RaiseContentTransitionCompleted(new TransitionContentChangedArgs()
            {
                OldContent = oldValue,
                OldVisualRoot = oldVisualRoot,
                newContent = newValue,
                NewVisualRoot = newVisualRoot
            });
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the first swapp content host.
        /// </summary>
        /// <value>
        /// The first swapp content host.
        /// </value>
        protected ContentPresenter Part_SwapContentPresenter1 { get; private set; }

        /// <summary>
        /// Gets the second swapp content host.
        /// </summary>
        /// <value>
        /// The second swapp content host.
        /// </value>
        protected ContentPresenter Part_SwapContentPresenter2 { get; private set; }
        #endregion

        static TransitionContentControl()
        {
            // Makes the control look up a default style keyed by its own type rather than by
            // Control, which is where the two PART_ presenters are expected to come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransitionContentControl), new FrameworkPropertyMetadata(typeof(TransitionContentControl)));
        }
        public TransitionContentControl()
        {
            // Runs before any style or binding can set the transition properties, so each is still
            // null and receives a 600 ms slide; the change callbacks accept this because both
            // completion flags start true through their field initializers.
            SetDefaultTransition();

            // Attached per instance so a transition still running when the control leaves the tree
            // can be finished.
            this.Unloaded += TransitionContentControl_Unloaded;
        }

        /// <summary>
        /// Ends an in-flight swap on unload: handlers are detached, the storyboards removed, the
        /// new content stays shown and the old presenter is emptied.
        /// </summary>
        public void TransitionContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!_isNewTransitionCompleted || !_isOldTransitionCompleted)
            {
                EndTransition();
            }
        }

        #region Content
        /// <summary>
        /// Property-changed callback for Content; it forwards to the instance method so derived
        /// types can override OnInnerContentChanged.
        /// </summary>
        private static void InnerContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TransitionContentControl control = (TransitionContentControl)obj;
            control.OnInnerContentChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when the value of <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.Content"/> changed.
        /// </summary>
        /// <param name="oldContent">The old content value.</param>
        /// <param name="newContent">The new content value.</param>
        protected virtual void OnInnerContentChanged(object oldContent, object newContent)
        {
            // Nothing can be swapped until OnApplyTemplate has found both presenters; that method
            // copies the current Content into the first one itself. The restore flag stops the
            // nested callback raised by a cancelled change.
            if (_isContentRestore || Part_SwapContentPresenter1 == null || Part_SwapContentPresenter2 == null)
            {
                return;
            }

            // A new change during a running swap finishes the previous one first, which raises
            // ContentTransitionCompleted for it and frees both presenters for reuse.
            if (!_isOldTransitionCompleted || !_isNewTransitionCompleted)
            {
                EndTransition();
            }

            TransitionContentChangingArgs eventArgs = new TransitionContentChangingArgs()
            {
                OldContent = oldContent,
                NewContent = newContent,
                IsCancel = false
            };

            DependencyObject oldVisualRoot = null;

            // The presenter already showing the old value becomes the outgoing one and the other
            // receives the new value, so the two alternate; comparison is by reference. Example:
            // after the template is applied with Content A, presenter 1 holds A and presenter 2 is
            // empty; setting B makes 1 old and 2 new, and setting C next finds B in 2, so 2 is old
            // and 1 new.
            if (Part_SwapContentPresenter2.Content == oldContent)
            {
                _oldContentPresenter = Part_SwapContentPresenter2;
                _newContentPresenter = Part_SwapContentPresenter1;
            }
            else
            {
                _oldContentPresenter = Part_SwapContentPresenter1;
                _newContentPresenter = Part_SwapContentPresenter2;
            }

            if (_oldContentPresenter == null)
            {
                return;
            }

            // The old visual root is looked up only when there was old content, as the outgoing
            // presenter's first visual child.
            if (oldContent != null && VisualTreeHelper.GetChildrenCount(_oldContentPresenter) > 0)
            {
                oldVisualRoot = VisualTreeHelper.GetChild(_oldContentPresenter, 0);
            }

            eventArgs.OldVisualRoot = oldVisualRoot;
            // The event runs before any presenter is changed, so a handler still sees the old
            // content on screen.
            RaiseContentChanging(eventArgs);

            // Cancelling writes the old value back into Content, which fires the Content callback
            // again; _isContentRestore makes that nested call return, and the presenters keep
            // showing the old content untouched.
            if (eventArgs.IsCancel)
            {
                _isContentRestore = true;

                Content = oldContent;
                _oldContentPresenter = null;
                _newContentPresenter = null;

                _isContentRestore = false;
                return;
            }

            // Instant swap: the new presenter is shown, the old one is hidden and emptied, and
            // UpdateLayout forces the new content to build its visuals so the completed event can
            // report its visual root.
            if (!IsUseTransition)
            {
                _newContentPresenter.Content = newContent;
                _newContentPresenter.Visibility = Visibility.Visible;
                _oldContentPresenter.Visibility = Visibility.Hidden;
                _oldContentPresenter.Content = null;
                _newContentPresenter.UpdateLayout();

                // The old host is passed as null because it was just emptied, so OldVisualRoot is
                // always null on this path.
                RaiseContentTransitionCompleted(oldContent, null, newContent, _newContentPresenter);

                _oldContentPresenter = null;
                _newContentPresenter = null;
                return;
            }

            // From here the presenters stay assigned until EndTransition clears them.
            StartTransition(oldContent, newContent);
        }

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.Content"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(TransitionContentControl),
            new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(InnerContentChanged)));

        /// <summary>
        /// The content to display.
        /// </summary>
        /// <value>
        /// The content value.
        /// </value>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        #endregion

        #region ContentTemplate
        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.ContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof(DataTemplate), typeof(TransitionContentControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the data template that is used to display the content of the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl"/>.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return GetValue(ContentTemplateProperty) as DataTemplate; }
            set { SetValue(ContentTemplateProperty, value); }
        }
        #endregion

        #region ContentTemplateSelector
        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.ContentTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty = DependencyProperty.Register(
            "ContentTemplateSelector", typeof(DataTemplateSelector), typeof(TransitionContentControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Controls.DataTemplateSelector"/> that is used to select a custom template to display the content of the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl"/>.
        /// </summary>
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return GetValue(ContentTemplateSelectorProperty) as DataTemplateSelector; }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }
        #endregion

        #region InTransition
        private static void InTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TransitionContentControl control = (TransitionContentControl)obj;
            // The casts accept null because the property is typed Storyboard; the instance method
            // copies the value into _inTransition.
            control.OnInTransitionChanged((Storyboard)e.OldValue, (Storyboard)e.NewValue);
        }

        /// <summary>
        /// Called when the value of <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InTransition"/> changed.
        /// </summary>
        /// <param name="oldValue">The old transition value.</param>
        /// <param name="newValue">The new transition value.</param>
        protected virtual void OnInTransitionChanged(Storyboard oldValue, Storyboard newValue)
        {
            // Same instance again, so there is nothing to copy.
            if (oldValue == newValue)
            {
                return;
            }

            // Refused while either completion flag is false, that is while a swap is animating;
            // EndTransition sets both flags back to true.
            if (!_isOldTransitionCompleted || !_isNewTransitionCompleted)
            {
                throw new InvalidOperationException("Can not change InTransition during transition");
            }

            if (newValue == null)
            {
                _inTransition = null;
                return;
            }

            // A frozen Storyboard cannot be modified, and StartTransition attaches Completed
            // handlers to the stored instance, so a frozen value is replaced by an unfrozen clone;
            // an unfrozen value is stored as the same instance the property holds.
            _inTransition = newValue.IsFrozen ? newValue.Clone() : newValue;
        }

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InTransitionProperty = DependencyProperty.Register(
            "InTransition", typeof(Storyboard), typeof(TransitionContentControl),
            new PropertyMetadata(null,
                new PropertyChangedCallback(InTransitionChanged)));

        /// <summary>
        /// Gets or sets the in transition.
        /// </summary>
        /// <value>
        /// The in transition.
        /// </value>
        public Storyboard InTransition
        {
            get { return (Storyboard)GetValue(InTransitionProperty); }
            set { SetValue(InTransitionProperty, value); }
        }
        #endregion

        #region InverseInTransition
        private static void InverseInTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TransitionContentControl control = (TransitionContentControl)obj;
            // Forwards to the instance method, which copies the value into _inverseInTransition.
            control.OnInverseInTransitionChanged((Storyboard)e.OldValue, (Storyboard)e.NewValue);
        }

        /// <summary>
        /// Called when the value of <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InverseInTransition"/> changed.
        /// </summary>
        /// <param name="oldValue">The old transition value.</param>
        /// <param name="newValue">The new transition value.</param>
        protected virtual void OnInverseInTransitionChanged(Storyboard oldValue, Storyboard newValue)
        {
            // Same rules as OnInTransitionChanged, applied to _inverseInTransition.
            if (oldValue == newValue)
            {
                return;
            }

            if (!_isOldTransitionCompleted || !_isNewTransitionCompleted)
            {
                throw new InvalidOperationException("Can not change InverseInTransition during transition");
            }


            if (newValue == null)
            {
                _inverseInTransition = null;
                return;
            }

            // Frozen values are cloned for the same reason as in OnInTransitionChanged.
            _inverseInTransition = newValue.IsFrozen ? newValue.Clone() : newValue;
        }

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InverseInTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InverseInTransitionProperty = DependencyProperty.Register(
            "InverseInTransition", typeof(Storyboard), typeof(TransitionContentControl),
            new PropertyMetadata(null,
                new PropertyChangedCallback(InverseInTransitionChanged)));

        /// <summary>
        /// Gets or sets the inverse in transition.
        /// </summary>
        /// <value>
        /// The inverse in transition.
        /// </value>
        public Storyboard InverseInTransition
        {
            get { return (Storyboard)GetValue(InverseInTransitionProperty); }
            set { SetValue(InverseInTransitionProperty, value); }
        }
        #endregion

        #region OutTransition
        private static void OutTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TransitionContentControl control = (TransitionContentControl)obj;
            control.OnOutTransitionChanged((Storyboard)e.OldValue, (Storyboard)e.NewValue);
        }

        /// <summary>
        /// Called when the value of <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.OutTransition"/> changed.
        /// </summary>
        /// <param name="oldValue">The old transition value.</param>
        /// <param name="newValue">The new transition value.</param>
        protected virtual void OnOutTransitionChanged(Storyboard oldValue, Storyboard newValue)
        {
            // Same rules as OnInTransitionChanged, applied to _outTransition.
            if (oldValue == newValue)
            {
                return;
            }

            if (!_isOldTransitionCompleted || !_isNewTransitionCompleted)
            {
                throw new InvalidOperationException("Can not change OutTransition during transition");
            }


            if (newValue == null)
            {
                _outTransition = null;
                return;
            }

            _outTransition = newValue.IsFrozen ? newValue.Clone() : newValue;
        }

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.OutTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutTransitionProperty = DependencyProperty.Register(
            "OutTransition", typeof(Storyboard), typeof(TransitionContentControl),
            new PropertyMetadata(null,
                new PropertyChangedCallback(OutTransitionChanged)));

        /// <summary>
        /// Gets or sets the out transition.
        /// </summary>
        /// <value>
        /// The out transition.
        /// </value>
        public Storyboard OutTransition
        {
            get { return (Storyboard)GetValue(OutTransitionProperty); }
            set { SetValue(OutTransitionProperty, value); }
        }
        #endregion

        #region InverseOutTransition
        private static void InverseOutTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TransitionContentControl control = (TransitionContentControl)obj;
            control.OnInverseOutTransitionChanged((Storyboard)e.OldValue, (Storyboard)e.NewValue);
        }

        /// <summary>
        /// Called when the value of <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InverseOutTransition"/> changed.
        /// </summary>
        /// <param name="oldValue">The old transition value.</param>
        /// <param name="newValue">The new transition value.</param>
        protected virtual void OnInverseOutTransitionChanged(Storyboard oldValue, Storyboard newValue)
        {
            // Same rules as OnInTransitionChanged, applied to _inverseOutTransition.
            if (oldValue == newValue)
            {
                return;
            }

            if (!_isOldTransitionCompleted || !_isNewTransitionCompleted)
            {
                throw new InvalidOperationException("Can not change InverseOutTransition during transition");
            }

            if (newValue == null)
            {
                _inverseOutTransition = null;
                return;
            }

            _inverseOutTransition = newValue.IsFrozen ? newValue.Clone() : newValue;
        }

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.InverseOutTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InverseOutTransitionProperty = DependencyProperty.Register(
            "InverseOutTransition", typeof(Storyboard), typeof(TransitionContentControl),
            new PropertyMetadata(null,
                new PropertyChangedCallback(InverseOutTransitionChanged)));

        /// <summary>
        /// Gets or sets the inverse out transition.
        /// </summary>
        /// <value>
        /// The inverse out transition.
        /// </value>
        public Storyboard InverseOutTransition
        {
            get { return (Storyboard)GetValue(InverseOutTransitionProperty); }
            set { SetValue(InverseOutTransitionProperty, value); }
        }
        #endregion

        #region IsInOutSimultaneously
        /// <summary>
        /// Completion flags of the outgoing and incoming storyboards; both true means no swap is
        /// animating. They start true so the default transitions set in the constructor pass the
        /// running-swap check in the change callbacks.
        /// </summary>
        private bool _isOldTransitionCompleted = true;
        private bool _isNewTransitionCompleted = true;

        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.IsInOutSimultaneously"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInOutSimultaneouslyProperty = DependencyProperty.Register(
            "IsInOutSimultaneously", typeof(bool), typeof(TransitionContentControl),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to play the in/out transition at the same time.
        /// </summary>
        public bool IsInOutSimultaneously
        {
            // True starts both storyboards together; false holds the incoming one back until the
            // outgoing one completes, see OldTransition_Completed.
            get { return (bool)GetValue(IsInOutSimultaneouslyProperty); }
            set { SetValue(IsInOutSimultaneouslyProperty, value); }
        } 
        #endregion

        #region IsInverse
        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.IsInverse"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInverseProperty = DependencyProperty.Register(
            "IsInverse", typeof(bool), typeof(TransitionContentControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether to play inverse transition.
        /// </summary>
        public bool IsInverse
        {
            // Read once at the start of each swap to pick the storyboard pair, so changing it
            // mid-swap affects only the next change.
            get { return (bool)GetValue(IsInverseProperty); }
            set { SetValue(IsInverseProperty, value); }
        } 
        #endregion

        #region IsUseTransition
        /// <summary>
        /// Identifies the <see cref="P:Ixtelin.Evnelia.Toolkit.TransitionContentControl.IsUseTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUseTransitionProperty = DependencyProperty.Register(
            "IsUseTransition", typeof(bool), typeof(TransitionContentControl),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to use transition when the content is changed.
        /// </summary>
        public bool IsUseTransition
        {
            // False makes OnInnerContentChanged swap the presenters at once; ContentChanging and
            // ContentTransitionCompleted are still raised.
            get { return (bool)GetValue(IsUseTransitionProperty); }
            set { SetValue(IsUseTransitionProperty, value); }
        }
        #endregion

        #region Method
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The parts are fetched again each time the template is applied; a missing part, or
            // one that is not a ContentPresenter, becomes null.
            Part_SwapContentPresenter1 = GetTemplateChild(Part_SwapContentPresenter1Name) as ContentPresenter;
            if (Part_SwapContentPresenter1 != null)
            {
                // The first presenter starts out holding the current Content.
                Part_SwapContentPresenter1.Content = Content;
            }

            Part_SwapContentPresenter2 = GetTemplateChild(Part_SwapContentPresenter2Name) as ContentPresenter;
            if (Part_SwapContentPresenter2 != null)
            {
                if (Part_SwapContentPresenter1 != null)
                {
                    // With both parts present the second starts empty and hidden, ready to receive
                    // the next content.
                    Part_SwapContentPresenter2.Content = null;
                    Part_SwapContentPresenter2.Visibility = Visibility.Hidden;
                }
                else
                {
                    // With only the second part present it shows the content, but
                    // OnInnerContentChanged still needs both parts before it reacts to later
                    // changes.
                    Part_SwapContentPresenter2.Content = Content;
                }
            }
        }

        private void SetDefaultTransition()
        {
            // Duration in milliseconds of each default slide.
            var during = 600;

            // Only properties still null get a default, so a value already set is kept.
            if (InTransition == null)
            {
                InTransition = TransitionContentControlTransitions.CreateSlideInTransition(this, during);
            }

            if (InverseInTransition == null)
            {
                InverseInTransition = TransitionContentControlTransitions.CreateSlideInverseInTransition(this, during);
            }

            if (OutTransition == null)
            {
                OutTransition = TransitionContentControlTransitions.CreateSlideOutTransition(this, during);
            }

            if (InverseOutTransition == null)
            {
                InverseOutTransition = TransitionContentControlTransitions.CreateSlideInverseOutTransition(this, during);
            }
        }

        /// <summary>
        /// Runs the animated swap; OnInnerContentChanged has already chosen the two presenters,
        /// raised ContentChanging and ended any previous swap.
        /// </summary>
        private void StartTransition(object oldContent, object newContent)
        {
            // Without both presenters there is nothing to animate, and the flags stay as they are.
            if (_oldContentPresenter == null || _newContentPresenter == null)
            {
                return;
            }
            // Both presenters are visible during the swap so the outgoing content stays on screen
            // while it animates away.
            _newContentPresenter.Visibility = Visibility.Visible;
            _oldContentPresenter.Visibility = Visibility.Visible;

            _newContentPresenter.Content = newContent;

            // IsInverse selects the mirrored storyboard pair; with defaults, the inverse pair
            // slides the other way.
            if (IsInverse)
            {
                _newTransition = _inverseInTransition;
                _oldTransition = _inverseOutTransition;
            }
            else
            {
                _newTransition = _inTransition;
                _oldTransition = _outTransition;
            }

            // Nothing is animated out when there is no storyboard or the old presenter is empty,
            // for example on the first change away from null content; the old side then counts as
            // already complete.
            if (_oldTransition != null && _oldContentPresenter.Content != null)
            {
                _isOldTransitionCompleted = false;
                // The handler is attached for each swap and detached in EndTransition, because the
                // same storyboard instance is reused for every change and would otherwise call it
                // again on later swaps.
                _oldTransition.Completed += OldTransition_Completed;
                // Begin with the presenter as containing object applies the storyboard's target
                // property path to that presenter; passing true makes it controllable, so
                // EndTransition can call Remove on it later.
                _oldTransition.Begin(_oldContentPresenter, true);

            }
            else
            {
                _isOldTransitionCompleted = true;
            }

            // The incoming side is likewise skipped when there is no storyboard or the new content
            // is null.
            if (_newTransition != null && _newContentPresenter.Content != null)
            {
                _isNewTransitionCompleted = false;
                _newTransition.Completed += NewTransition_Completed;

                // In sequential mode the incoming storyboard waits for the outgoing one, unless
                // the old side was skipped. Example: with IsInOutSimultaneously false and old
                // content present, the new storyboard is left unstarted until
                // OldTransition_Completed begins it.
                if (IsInOutSimultaneously || _isOldTransitionCompleted)
                {
                    _newTransition.Begin(_newContentPresenter, true);
                }
            }
            else
            {
                _isNewTransitionCompleted = true;
            }

            // When both sides were skipped no Completed event will arrive, so the swap is finished
            // here.
            if (_isOldTransitionCompleted && _isNewTransitionCompleted)
            {
                EndTransition();
            }
        }

        /// <summary>
        /// Whichever Completed handler runs second ends the swap.
        /// </summary>
        private void NewTransition_Completed(object sender, EventArgs e)
        {
            _isNewTransitionCompleted = true;

            if (_isOldTransitionCompleted)
            {
                EndTransition();
            }
        }

        private void OldTransition_Completed(object sender, EventArgs e)
        {
            _isOldTransitionCompleted = true;

            if (_isNewTransitionCompleted)
            {
                EndTransition();
            }
            else
            {
                // In sequential mode the outgoing storyboard's completion is the cue to start the
                // incoming one, provided there is new content and a storyboard.
                if (_newContentPresenter.Content != null && _newTransition != null && !IsInOutSimultaneously)
                {
                    _newTransition.Begin(_newContentPresenter, true);
                }
            }
        }

        /// <summary>
        /// Finishes a swap, whether it completed normally or was cut short by a new change or by
        /// Unloaded; each step is guarded by a null check.
        /// </summary>
        private void EndTransition()
        {
            if (_oldTransition != null)
            {
                // Detached before Remove so the storyboard's Completed can no longer reach this
                // control through this swap.
                _oldTransition.Completed -= OldTransition_Completed;

                if (_oldContentPresenter != null)
                {
                    // Remove stops the storyboard on this presenter and drops its animated value,
                    // so the TranslateTransform returns to its base value.
                    _oldTransition.Remove(_oldContentPresenter);
                }

                // Setting the flag here matters when the swap is cut short, because Completed will
                // no longer arrive to set it.
                _isOldTransitionCompleted = true;
                _oldTransition = null;
            }

            if (_newTransition != null)
            {
                _newTransition.Completed -= NewTransition_Completed;

                if (_newContentPresenter != null)
                {
                    _newTransition.Remove(_newContentPresenter);
                }

                _isNewTransitionCompleted = true;
                _newTransition = null;
            }

            // Raised while the old presenter still holds its content, so the event can report both
            // content values and both visual roots.
            RaiseContentTransitionCompleted(_oldContentPresenter != null ? _oldContentPresenter.Content : null, _oldContentPresenter , _newContentPresenter != null ? _newContentPresenter.Content : null, _newContentPresenter);

            if (_oldContentPresenter != null)
            {
                // The outgoing presenter is emptied and hidden; at the next change it becomes the
                // incoming one.
                _oldContentPresenter.Content = null;
                _oldContentPresenter.Visibility = Visibility.Hidden;
            }
            
            // Clearing the roles lets the next change pick them afresh from the presenters'
            // content.
            _oldContentPresenter = null;
            _newContentPresenter = null;
        }
        #endregion
    }
}
