/*
 * Builds the four default slide storyboards used by TransitionContentControl. Each holds one
 * key-frame animation on X of the TranslateTransform at index 3 of the animated element's
 * TransformGroup render transform: a discrete frame at 0 ms sets the start value, and a quartic
 * ease-in-out frame at the given duration reaches the end value. The slide distance is bound to
 * the control's ActualWidth, and the inverse-in and plain-out variants pass it through
 * NumberNegativeConverter. Example with ActualWidth 400: the in transition runs X from 400 to 0,
 * and inverse out runs it from 0 to 400.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Ixtelin.Evnelia.Toolkit.Converters;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Represents transitions for the TransitionContentControl.
    /// </summary>
    public static class TransitionContentControlTransitions
    {
        /// <summary>
        /// One converter instance is shared by every binding built here.
        /// </summary>
        private static readonly NumberNegativeConverter NumberNegativeConverter = new NumberNegativeConverter();
        /// <summary>
        /// Represents of default during for transition.
        /// </summary>
        public const double SlideDefaultDuring = 600;

        /// <summary>
        /// Creates the slide in transition.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="duringMilliseconds">The during milliseconds.</param>
        /// <returns>transition</returns>
        public static Storyboard CreateSlideInTransition(TransitionContentControl target, double duringMilliseconds)
        {
            // Start bound to ActualWidth and end 0: the content enters offset by one control width
            // and settles at its normal place.
            return CreateSlideTransition(CreateSourceBinding(target, FrameworkElement.ActualWidthProperty.Name),
                   null, duringMilliseconds);
        }

        /// <summary>
        /// Creates the slide inverse in transition.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="duringMilliseconds">The during milliseconds.</param>
        /// <returns>transition</returns>
        public static Storyboard CreateSlideInverseInTransition(TransitionContentControl target, double duringMilliseconds)
        {
            // As the in transition, but the start value goes through NumberNegativeConverter.
            return CreateSlideTransition(CreateSourceBinding(target, FrameworkElement.ActualWidthProperty.Name, NumberNegativeConverter),
                   null, duringMilliseconds);
        }

        /// <summary>
        /// Creates the slide out transition.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="duringMilliseconds">The during milliseconds.</param>
        /// <returns>transition</returns>
        public static Storyboard CreateSlideOutTransition(TransitionContentControl target, double duringMilliseconds)
        {
            // Start 0 and end bound to ActualWidth through NumberNegativeConverter: the content
            // leaves from its normal place.
            return CreateSlideTransition(null,
				   CreateSourceBinding(target, FrameworkElement.ActualWidthProperty.Name, NumberNegativeConverter), duringMilliseconds);
        }

        /// <summary>
        /// Creates the slide inverse out transition.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="duringMilliseconds">The during milliseconds.</param>
        /// <returns>transition</returns>
        public static Storyboard CreateSlideInverseOutTransition(TransitionContentControl target, double duringMilliseconds)
        {
            // Start 0 and end bound to ActualWidth unconverted, for example 0 to 400 at width 400.
            return CreateSlideTransition(null,
				   CreateSourceBinding(target, FrameworkElement.ActualWidthProperty.Name), duringMilliseconds);
        }

        /// <summary>
        /// A binding to a property path on an explicit source; the converter is attached only when
        /// one is given.
        /// </summary>
        private static Binding CreateSourceBinding(object source, string path, IValueConverter converter = null)
        {
            Binding bd = new Binding(path);
            bd.Source = source;
            if (converter != null)
            {
                bd.Converter = converter;
            }
            return bd;
        }

        /// <summary>
        /// Assembles the storyboard; a null binding stands for the fixed value 0 at that end.
        /// </summary>
        private static Storyboard CreateSlideTransition(Binding fromBd, Binding toBd, double duringMilliseconds)
        {
            Storyboard storyboard = new Storyboard();
            // With FillBehavior.Stop the final value is not held once the storyboard finishes, so
            // X returns to its base value after each swap.
            storyboard.FillBehavior = FillBehavior.Stop;

            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            // No target name is set, so the path resolves against the element passed to Begin; it
            // expects that element's RenderTransform to be a TransformGroup with a
            // TranslateTransform at index 3.
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("RenderTransform.(TransformGroup.Children)[3].(TranslateTransform.X)"));

            DiscreteDoubleKeyFrame discreteDoubleKeyFrame = new DiscreteDoubleKeyFrame();
            // The discrete frame at 0 ms jumps straight to the start offset with no interpolation.
            discreteDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));

            EasingDoubleKeyFrame easingDoubleKeyFrame = new EasingDoubleKeyFrame();
            easingDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(duringMilliseconds));
            // The eased frame carries the whole movement, accelerating and then decelerating over
            // duringMilliseconds.
            easingDoubleKeyFrame.EasingFunction = new QuarticEase { EasingMode = EasingMode.EaseInOut };

            if (fromBd != null)
            {
                // Binding the key frame's Value makes the distance follow the control's
                // ActualWidth instead of a number fixed when the storyboard was built.
                BindingOperations.SetBinding(discreteDoubleKeyFrame, DiscreteDoubleKeyFrame.ValueProperty, fromBd);
            }
            else
            {
                discreteDoubleKeyFrame.Value = 0;
            }

            if (toBd != null)
            {
                BindingOperations.SetBinding(easingDoubleKeyFrame, EasingDoubleKeyFrame.ValueProperty, toBd);
            }
            else
            {
                easingDoubleKeyFrame.Value = 0;
            }

            doubleAnimationUsingKeyFrames.KeyFrames.Add(discreteDoubleKeyFrame);
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame);

            storyboard.Children.Add(doubleAnimationUsingKeyFrames);

            return storyboard;
        }
    }
}
