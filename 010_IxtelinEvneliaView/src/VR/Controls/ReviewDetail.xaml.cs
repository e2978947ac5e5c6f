/*
 * A review panel whose comments area fades and slides in or out when the comments button is
 * clicked. A _busy flag blocks further clicks while an animation runs. Expand and Shrink clear the
 * flag when their sprite script finishes, even if it throws. Opening the panel also asks the view
 * model to load comments when none are loaded yet.
 */
namespace Ixtelin.Evnelia.View.VR.Controls
{
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using ElementSprite;
    using Ixtelin.Evnelia.Toolkit.Controls;
    using Ixtelin.Evnelia.ViewModel.VR;
    using Model.VR;
    using Ixtelin.VR;

    /// <summary>
    /// ReviewDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ReviewDetail : UserControl
    {
        private bool _busy = false;

        public ReviewDetail()
        {
            InitializeComponent();
            // Sets the same state that Shrink leaves: collapsed, fully transparent and 100 units
            // above, so the first Expand animates from there.
            CommentsHost.Visibility = Visibility.Collapsed;
            var sprite = CommentsHost.Sprite();
            sprite.Opacity = 0;
            sprite.Location = new Point(0, -100);
        }

        private void Comments_Click(object sender, RoutedEventArgs e)
        {
            if (_busy)
            {
                return;
            }
            // Set before the asynchronous animations start, and cleared only in the finally blocks
            // of Expand and Shrink.
            _busy = true;

            if (CommentsHost.Visibility == Visibility.Visible)
            {
                Shrink();
            }
            else
            {
                // Expand is async void and returns at its first await, so the load request below
                // runs while the animation plays.
                Expand();

                var viewModel = this.DataContext as ReviewViewModel;
                if (viewModel != null)
                {
                    // Loads only when the list is empty, so reopening the panel keeps the comments
                    // already loaded.
                    if (viewModel.Comments.Count == 0)
                    {
                        if (viewModel.LoadMoreCommand.CanExecute(null))
                        {
                            viewModel.LoadMoreCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private async void Expand()
        {
            // Made visible before animating so the slide-in can be seen, whereas Shrink collapses
            // the panel only after its animation.
            CommentsHost.Visibility = Visibility.Visible;
            var script = new Script();
            var s1 = script.NextStage();
            s1.Opacity.To(1);
            // Moves from -100 to -10 over 0.2, then settles at 0 over 0.4, so the two steps end at
            // the resting position.
            s1.Translate.To(0, -10, 0.2, EasingFunctions.QuadraticEase, EasingMode.EaseOut).To(0, 0, 0.4, EasingFunctions.CubicEase, EasingMode.EaseOut);
            try
            {
                await CommentsHost.Sprite().ExecuteAsync(script);
            }
            catch
            {

            }
            finally
            {
                _busy = false;
            }
        }

        private async void Shrink()
        {
            var script = new Script();
            var s1 = script.NextStage();
            s1.Opacity.To(0, 0.2);
            s1.Translate.To(0, -100, 0.2, EasingFunctions.CubicEase, EasingMode.EaseIn);
            try
            {
                await CommentsHost.Sprite().ExecuteAsync(script);

            }
            catch
            {

            }
            finally
            {
                // In finally, so the panel ends collapsed and clickable again even if the
                // animation throws.
                CommentsHost.Visibility = Visibility.Collapsed;
                _busy = false;
            }
        }
    }
}
