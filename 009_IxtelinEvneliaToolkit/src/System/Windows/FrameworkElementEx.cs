/*
 * Decides whether an element overlaps an ancestor's area by mapping a rectangle of the element
 * into the ancestor's coordinates and intersecting it with the ancestor's
 * (0,0,ActualWidth,ActualHeight) box, so any partial overlap counts.
 */
namespace System.Windows
{
    public static class FrameworkElementEx
    {

        /// <summary>
        /// 判断是否在祖先元素内可见（部份也算）包括自身不可见的情况
        /// </summary>
        /// <param name="self">自身</param>
        /// <param name="ancestor">祖先</param>
        /// <returns></returns>
        public static bool IsVisibleInAncestor(this FrameworkElement self, FrameworkElement ancestor)
        {
            if(!self.IsVisible)
            {
                return false;
            }

            // For example, a 100x50 element placed at x=300 in a 200-wide ancestor maps to
            // (300,0,100,50), which lies past the ancestor's right edge, so the result is false.
            var rs = self.TransformToAncestor(ancestor).TransformBounds(new Rect(0, 0, self.ActualWidth, self.ActualHeight));
            var ret = new Rect(0, 0, ancestor.ActualWidth, ancestor.ActualHeight);

            return ret.IntersectsWith(rs);
        }

        /// <summary>
        /// 判断是否在祖先元素内可见（部份也算），不判断自身可见性
        /// </summary>
        /// <param name="self">自身</param>
        /// <param name="ancestor">祖先</param>
        /// <param name="bounds">自身从哪个区域开始算</param>
        /// <returns></returns>
        public static bool IsVisibleInAncestorWithBounds(this FrameworkElement self, FrameworkElement ancestor , Rect bounds)
        {
            var rs = self.TransformToAncestor(ancestor).TransformBounds(bounds);
            var ret = new Rect(0, 0, ancestor.ActualWidth, ancestor.ActualHeight);

            return ret.IntersectsWith(rs);
        }
    }
}
