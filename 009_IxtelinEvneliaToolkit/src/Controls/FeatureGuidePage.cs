/*
 * Runs a step-by-step guide over the control's Items, showing each step as a FocusTipAdorner on
 * its target element. Show closes any open step and, at runtime, shows only the first item. Next
 * closes the current adorner and moves on, and Stop just closes it. The open adorner and its layer
 * are kept in two fields, so at runtime only one step is open at a time. Content that implements
 * IFeatureGuideContent gets Next and Stop delegates while its step is shown and loses them on
 * close. In design mode every item is shown once the page has loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class FeatureGuidePage : ItemsControl
    {
        /// <summary>
        /// Index in Items of the step being shown; only Show and Next set it.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// The adorner now shown and the layer it was added to; CloseCurrentItem acts only when
        /// both are non-null.
        /// </summary>
        private FocusTipAdorner _currentAdorner;
        private AdornerLayer _currentAdornerLayer;

        public FeatureGuidePage()
        {
            Loaded += FeatureGuidePage_Loaded;
        }

        public void Show()
        {
            // Closing first keeps a second call to Show from leaving the earlier adorner on
            // screen.
            Stop();

            var itemsSource = Items;
            if (itemsSource == null || 0 == itemsSource.Count)
                return;

            // At runtime only the first item is shown; in design mode the loop below places every
            // item, so all tips appear together.
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                _currentIndex = 0;
                ShowItem(itemsSource[_currentIndex]);
                return;
            }

            foreach(var item in itemsSource)
                ShowItem(item);
        }

        public void Next()
        {
            var itemsSource = Items;
            // Stops at the last item: with 3 items and index 2, 2 >= 2 returns, so the last step
            // stays up until Stop is called.
            if (itemsSource == null || _currentIndex >= itemsSource.Count - 1)
                return;

            CloseCurrentItem();
            ++_currentIndex;
            ShowItem(itemsSource[_currentIndex]);
        }

        public void Stop()
        {
            CloseCurrentItem();
        }

        private void ShowItem(object item)
        {
            var featureItem = item as FeatureGuideItem;
            // An item that is not a FeatureGuideItem, or lacks content or a target, is skipped, so
            // after Next no tip may be shown even though the index has advanced.
            if(featureItem != null && featureItem.Content != null && featureItem.Target != null)
            {
                // Null when the target has no adorner layer above it, and then the step is not
                // shown.
                _currentAdornerLayer = AdornerLayer.GetAdornerLayer(featureItem.Target);
                if(_currentAdornerLayer == null)
                    return;

                var adorner = new FocusTipAdorner(featureItem.Target);
                if(adorner == null)
                    return;

                // The bindings keep the adorner's look and placement in step with the item's
                // properties while it is shown.
                adorner.SetBinding(FocusTipAdorner.ContentProperty, new Binding(FeatureGuideItem.ContentProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.PositionProperty, new Binding(FeatureGuideItem.PositionProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.AlignmentProperty, new Binding(FeatureGuideItem.AlignmentProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.LeftOffsetProperty, new Binding(FeatureGuideItem.LeftOffsetProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.TopOffsetProperty, new Binding(FeatureGuideItem.TopOffsetProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.BackgroundProperty, new Binding(FeatureGuideItem.BackgroundProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.BorderBrushProperty, new Binding(FeatureGuideItem.BorderBrushProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.BorderThicknessProperty, new Binding(FeatureGuideItem.BorderThicknessProperty.Name) { Source = featureItem });
                adorner.SetBinding(FocusTipAdorner.MaskBrushProperty, new Binding(FeatureGuideItem.MaskBrushProperty.Name) { Source = featureItem });

                _currentAdorner = adorner;
                _currentAdornerLayer.Add(adorner);

                if(featureItem.Content is IFeatureGuideContent)
                {
                    var model = featureItem.Content as IFeatureGuideContent;
                    // Passing these delegates lets the content advance or end the guide from its
                    // own controls.
                    model.Next = Next;
                    model.Stop = Stop;
                }
            }
        }

        private void CloseCurrentItem()
        {
            if(_currentAdorner != null && _currentAdornerLayer != null)
            {
                var adorner = _currentAdorner;
                _currentAdornerLayer.Remove(adorner);
                _currentAdorner = null;
                _currentAdornerLayer = null;

                // Clearing the delegates means a closed step's content can no longer drive the
                // guide.
                if(adorner.Content is IFeatureGuideContent)
                {
                    var model = adorner.Content as IFeatureGuideContent;
                    model.Next = null;
                    model.Stop = null;
                }

                // Clearing the bindings drops the adorner's link to the item it came from.
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.ContentProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.PositionProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.AlignmentProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.LeftOffsetProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.TopOffsetProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.BackgroundProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.BorderBrushProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.BorderThicknessProperty);
                BindingOperations.ClearBinding(adorner, FocusTipAdorner.MaskBrushProperty);
            }
        }

        private void FeatureGuidePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Showing items only in design mode gives a preview; at runtime the caller must call
            // Show.
            if(DesignerProperties.GetIsInDesignMode(this))
                Show();
        }

        /// <summary>
        /// Empty override, so the page draws nothing of its own here.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
        }
    }
}
