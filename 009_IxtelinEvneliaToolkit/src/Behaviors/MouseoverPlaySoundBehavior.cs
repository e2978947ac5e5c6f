/*
 * Plays a sound once per pointer visit to the attached element. The first MouseMove after
 * attaching, or after a MouseLeave, sets isPlayed and asks PlaySoundService to play the configured
 * SoundType asynchronously. Later moves are ignored until MouseLeave clears the flag. SoundType
 * defaults to the Mouseover sound.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    /// <summary>
    /// Mouseover Play Sound Behavior.
    /// Expression foo attached property, must hook it as "SoundType" 
    /// </summary>
    public class MouseoverPlaySoundBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// True from the first move after entry until the pointer leaves; this is what limits
        /// playback to one sound per visit.
        /// </summary>
        private bool isPlayed = false;

        /// <summary>
        /// Matches the name passed to DependencyProperty.Register for SoundTypeProperty.
        /// </summary>
        public const string SoundTypePropertyName = "SoundType";

        public MouseoverPlaySoundBehavior()
        { }

        public static readonly DependencyProperty SoundTypeProperty =
                DependencyProperty.Register(
                "SoundType",
                typeof(SoundType),
                typeof(MouseoverPlaySoundBehavior),
                new PropertyMetadata(SoundType.ItemChange));

        public SoundType SoundType
        {
            get { return (SoundType)GetValue(SoundTypeProperty); }
            set { SetValue(SoundTypeProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += AssociatedObject_MouseMove; ;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            base.OnAttached();
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            isPlayed = false;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            // Without this guard, every pixel of movement would start another sound.
            if (isPlayed)
                return;
            isPlayed = true;

            PlaySoundService.PlaySoundAsync(SoundType);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            base.OnDetaching();
        }
    }
}
