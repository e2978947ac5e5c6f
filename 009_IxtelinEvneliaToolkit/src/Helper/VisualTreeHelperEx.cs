using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Helper
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// The parents of element up to the root, nearest first: visual parents, or logical ones for content elements such as a Run.
        /// </summary>
        public static IEnumerable<DependencyObject> Ancestors(this DependencyObject element)
        {
            var current = element;
            while (current != null)
            {
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
                if (current != null)
                {
                    yield return current;
                }
            }
        }

        public static IEnumerable<DependencyObject> AncestorsAndSelf(this DependencyObject element)
        {
            if (element == null)
            {
                yield break;
            }

            yield return element;
            foreach (var ancestor in element.Ancestors())
            {
                yield return ancestor;
            }
        }

        /// <summary>
        /// The nearest descendant of type T in the visual tree (breadth first), or null.
        /// </summary>
        public static T FindChildren<T>(this FrameworkElement element) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var parent = queue.Dequeue();
                var count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T)
                    {
                        return (T)child;
                    }
                    queue.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>
        /// Whether the top-left corner of element lies inside the visible area of container.
        /// </summary>
        public static bool IsTopLeftVisible(FrameworkElement element, FrameworkElement container)
        {
            if (element == null || container == null || !element.IsVisible || !element.IsDescendantOf(container))
            {
                return false;
            }

            var topLeft = element.TransformToAncestor(container).Transform(new Point(0, 0));
            return new Rect(0, 0, container.ActualWidth, container.ActualHeight).Contains(topLeft);
        }
    }
}
