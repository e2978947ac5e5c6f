// Stand-in for the Blend SDK's System.Windows.Interactivity: behaviors, triggers and trigger actions attached to
// elements through Interaction.Behaviors / Interaction.Triggers (XAML xmlns http://schemas.microsoft.com/expression/2010/interactivity).
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactivity", "i")]

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>Base of behaviors, triggers and actions: attaches to one element of the type it accepts.</summary>
    public abstract class AttachableBase : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachableBase(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected Type AssociatedType { get { return associatedType; } }

        DependencyObject IAttachedObject.AssociatedObject { get { return associatedObject; } }

        internal DependencyObject AttachedTo { get { return associatedObject; } }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("Already attached to another element.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(GetType().Name + " can't be attached to a " + dependencyObject.GetType().Name + ".");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            OnAttachedCore();
        }

        public void Detach()
        {
            if (associatedObject == null)
                return;
            OnDetachingCore();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }

        internal abstract void OnAttachedCore();
        internal abstract void OnDetachingCore();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior : AttachableBase
    {
        internal Behavior(Type associatedType) : base(associatedType)
        {
        }

        protected DependencyObject AssociatedObject { get { return AttachedTo; } }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        internal override void OnAttachedCore() { OnAttached(); }
        internal override void OnDetachingCore() { OnDetaching(); }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject { get { return (T)base.AssociatedObject; } }
    }

    public abstract class TriggerAction : AttachableBase
    {
        internal TriggerAction(Type associatedType) : base(associatedType)
        {
        }

        protected DependencyObject AssociatedObject { get { return AttachedTo; } }

        public bool IsEnabled { get; set; } = true;

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
                Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        internal override void OnAttachedCore() { OnAttached(); }
        internal override void OnDetachingCore() { OnDetaching(); }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject { get { return (T)base.AssociatedObject; } }
    }

    public class PreviewInvokeEventArgs : EventArgs
    {
        /// <summary>Set to true to skip the trigger's actions this time.</summary>
        public bool Cancelling { get; set; }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachableBase
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase(Type associatedType) : base(associatedType)
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions { get { return (TriggerActionCollection)GetValue(ActionsProperty); } }

        protected DependencyObject AssociatedObject { get { return AttachedTo; } }

        public event EventHandler<PreviewInvokeEventArgs> PreviewInvoke;

        protected void InvokeActions(object parameter)
        {
            var preview = new PreviewInvokeEventArgs();
            PreviewInvoke?.Invoke(this, preview);
            if (preview.Cancelling)
                return;
            foreach (TriggerAction action in Actions.ToArray())
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        internal override void OnAttachedCore()
        {
            Actions.Attach(AttachedTo);
            OnAttached();
        }

        internal override void OnDetachingCore()
        {
            OnDetaching();
            Actions.Detach();
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T))
        {
        }

        protected new T AssociatedObject { get { return (T)base.AssociatedObject; } }
    }

    /// <summary>A collection whose members are attached to the element the collection is attached to.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        DependencyObject IAttachedObject.AssociatedObject { get { return associatedObject; } }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("Already attached to another element.");
            associatedObject = dependencyObject;
            foreach (T item in this)
                item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (T item in this)
                item.Detach();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    item.Detach();
            if (e.Action == NotifyCollectionChangedAction.Reset)
                return;
            if (e.NewItems != null && associatedObject != null)
                foreach (T item in e.NewItems)
                    item.Attach(associatedObject);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() { return new BehaviorCollection(); }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() { return new TriggerCollection(); }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() { return new TriggerActionCollection(); }
    }

    /// <summary>The attached Behaviors and Triggers collections of an element, made on first use.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata());
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata());

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }
}
