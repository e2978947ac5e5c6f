// Stand-in for the ElementSprite animation library: element.Sprite() gives the element a scale, rotate and
// translate transform; a Script is a row of stages, each stage a set of tracks (Translate, Scale, Rotate,
// Opacity) played together as WPF key-frame animations; a track is a row of Set (jump, then hold for a
// while) and To (ease there over a while) steps, looped with Repeat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElementSprite
{
    public enum EasingFunctions
    {
        Quad,
        QuadraticEase,
        CubicEase
    }

    public static class SpriteExtensions
    {
        private static readonly ConditionalWeakTable<FrameworkElement, Sprite> Sprites = new ConditionalWeakTable<FrameworkElement, Sprite>();

        public static Sprite Sprite(this FrameworkElement element)
        {
            return Sprites.GetValue(element, e => new Sprite(e));
        }
    }

    public class Script
    {
        internal readonly List<Stage> Stages = new List<Stage>();

        public Stage NextStage()
        {
            var stage = new Stage();
            Stages.Add(stage);
            return stage;
        }
    }

    public class Stage
    {
        public PointTrack Translate { get; } = new PointTrack();

        public PointTrack Scale { get; } = new PointTrack();

        public ValueTrack Rotate { get; } = new ValueTrack();

        public ValueTrack Opacity { get; } = new ValueTrack();
    }

    public abstract class Track
    {
        internal const double DefaultDuration = 0.3;

        internal class Step
        {
            internal double[] Values;
            internal double Duration;
            internal bool Hold;
            internal IEasingFunction Easing;
        }

        internal readonly List<Step> Steps = new List<Step>();
        internal bool Repeats;

        internal void Add(double[] values, double duration, bool hold, EasingFunctions? easing, EasingMode mode)
        {
            EasingFunctionBase function = null;
            if (easing == EasingFunctions.CubicEase)
                function = new CubicEase();
            else if (easing != null)
                function = new QuadraticEase();
            if (function != null)
                function.EasingMode = mode;
            Steps.Add(new Step { Values = values, Duration = duration, Hold = hold, Easing = function });
        }
    }

    public class ValueTrack : Track
    {
        public ValueTrack Set(double value, double duration = 0)
        {
            Add(new[] { value }, duration, true, null, EasingMode.EaseOut);
            return this;
        }

        public ValueTrack To(double value, double duration = DefaultDuration, EasingFunctions? easing = null, EasingMode mode = EasingMode.EaseOut)
        {
            Add(new[] { value }, duration, false, easing, mode);
            return this;
        }

        public ValueTrack Repeat()
        {
            Repeats = true;
            return this;
        }
    }

    public class PointTrack : Track
    {
        public PointTrack Set(double x, double y, double duration = 0)
        {
            Add(new[] { x, y }, duration, true, null, EasingMode.EaseOut);
            return this;
        }

        public PointTrack To(double x, double y, double duration = DefaultDuration, EasingFunctions? easing = null, EasingMode mode = EasingMode.EaseOut)
        {
            Add(new[] { x, y }, duration, false, easing, mode);
            return this;
        }

        public PointTrack Repeat()
        {
            Repeats = true;
            return this;
        }
    }

    public class Sprite
    {
        private readonly FrameworkElement element;
        private readonly ScaleTransform scale = new ScaleTransform();
        private readonly RotateTransform rotate = new RotateTransform();
        private readonly TranslateTransform translate = new TranslateTransform();
        private readonly List<TaskCompletionSource<bool>> running = new List<TaskCompletionSource<bool>>();

        internal Sprite(FrameworkElement element)
        {
            this.element = element;
            var group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(rotate);
            group.Children.Add(translate);
            element.RenderTransform = group;
        }

        /// <summary>The translation; a NaN coordinate keeps its current value.</summary>
        public Point Location
        {
            get { return new Point(translate.X, translate.Y); }
            set
            {
                if (!double.IsNaN(value.X)) Hold(translate, TranslateTransform.XProperty, value.X);
                if (!double.IsNaN(value.Y)) Hold(translate, TranslateTransform.YProperty, value.Y);
            }
        }

        public Point Origin
        {
            get { return element.RenderTransformOrigin; }
            set { element.RenderTransformOrigin = value; }
        }

        public double ScaleX
        {
            get { return scale.ScaleX; }
            set { Hold(scale, ScaleTransform.ScaleXProperty, value); }
        }

        public double ScaleY
        {
            get { return scale.ScaleY; }
            set { Hold(scale, ScaleTransform.ScaleYProperty, value); }
        }

        public double Opacity
        {
            get { return element.Opacity; }
            set { Hold(element, UIElement.OpacityProperty, value); }
        }

        /// <summary>Plays the stages one after another; a stage ends when its last track ends.</summary>
        public async Task ExecuteAsync(Script script)
        {
            foreach (var stage in script.Stages)
            {
                await Task.WhenAll(
                    Play(stage.Translate, translate, TranslateTransform.XProperty, TranslateTransform.YProperty),
                    Play(stage.Scale, scale, ScaleTransform.ScaleXProperty, ScaleTransform.ScaleYProperty),
                    Play(stage.Rotate, rotate, RotateTransform.AngleProperty),
                    Play(stage.Opacity, element, UIElement.OpacityProperty));
            }
        }

        /// <summary>Stops every animation where it is; a running ExecuteAsync ends cancelled.</summary>
        public void Stop()
        {
            Hold(translate, TranslateTransform.XProperty, translate.X);
            Hold(translate, TranslateTransform.YProperty, translate.Y);
            Hold(scale, ScaleTransform.ScaleXProperty, scale.ScaleX);
            Hold(scale, ScaleTransform.ScaleYProperty, scale.ScaleY);
            Hold(rotate, RotateTransform.AngleProperty, rotate.Angle);
            Hold(element, UIElement.OpacityProperty, element.Opacity);
            foreach (var task in running.ToList())
                task.TrySetCanceled();
            running.Clear();
        }

        private static void Hold(DependencyObject target, DependencyProperty property, double value)
        {
            ((IAnimatable)target).BeginAnimation(property, null);
            target.SetValue(property, value);
        }

        private Task Play(Track track, DependencyObject target, params DependencyProperty[] properties)
        {
            if (track.Steps.Count == 0)
                return Task.FromResult(true);
            var tasks = new List<Task>();
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                var animation = new DoubleAnimationUsingKeyFrames();
                double time = 0;
                foreach (var step in track.Steps)
                {
                    if (step.Hold)
                    {
                        animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(step.Values[i], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(time))));
                        time += step.Duration;
                    }
                    else
                    {
                        time += step.Duration;
                        animation.KeyFrames.Add(new EasingDoubleKeyFrame(step.Values[i], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(time)), step.Easing));
                    }
                }
                animation.Duration = TimeSpan.FromSeconds(time);
                animation.RepeatBehavior = track.Repeats ? RepeatBehavior.Forever : new RepeatBehavior(1);
                var done = new TaskCompletionSource<bool>();
                running.Add(done);
                animation.Completed += (s, e) =>
                {
                    // the end value becomes the property's own value
                    Hold(target, property, (double)target.GetValue(property));
                    running.Remove(done);
                    done.TrySetResult(true);
                };
                ((IAnimatable)target).BeginAnimation(property, animation);
                tasks.Add(done.Task);
            }
            return Task.WhenAll(tasks);
        }
    }
}
