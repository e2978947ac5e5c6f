/*
 * Tells whether a ScrollViewer has room to scroll, overall and in each direction. Offsets and
 * extents are compared for exact equality.
 */
using System;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public static class ScrollViewer_Utilites
	{
		/// <summary>
		/// if the Height Can Scroll
		/// </summary>
		/// <param name="scrollViewer"></param>
		/// <returns></returns>
		public static Boolean CanScroll(this ScrollViewer scrollViewer)
		{
			// True when either axis has scrollable extent; content that fits in both directions
			// gives false.
			return scrollViewer.ScrollableHeight != 0 || scrollViewer.ScrollableWidth != 0;
		}

		/// <summary>
		/// if the Height Can Scroll To the Up
		/// </summary>
		/// <param name="scrollViewer"></param>
		/// <returns></returns>
		public static Boolean CanPageUp(this ScrollViewer scrollViewer)
		{
			// False only at the very top (offset exactly 0).
			return scrollViewer.VerticalOffset != 0;
		}

		/// <summary>
		/// if the Height Can Scroll To the Down
		/// </summary>
		/// <param name="scrollViewer"></param>
		/// <returns></returns>
		public static Boolean CanPageDown(this ScrollViewer scrollViewer)
		{
			// Example: ScrollableHeight 200 with offset 150 gives true, and offset 200 gives
			// false. Content that fits has both at 0, so this is false.
			return scrollViewer.VerticalOffset != scrollViewer.ScrollableHeight;
		}

		/// <summary>
		/// if the Width Can Scroll To the Left
		/// </summary>
		/// <param name="scrollViewer"></param>
		/// <returns></returns>
		public static Boolean CanPageLeft(this ScrollViewer scrollViewer)
		{
			return scrollViewer.HorizontalOffset != 0;
		}

		/// <summary>
		/// if the Width Can Scroll To the Right
		/// </summary>
		/// <param name="scrollViewer"></param>
		/// <returns></returns>
		public static Boolean CanPageRight(this ScrollViewer scrollViewer)
		{
			// Same rule as CanPageDown on the horizontal axis, with ScrollableWidth as the end.
			return scrollViewer.HorizontalOffset != scrollViewer.ScrollableWidth;
		}
	}
}
