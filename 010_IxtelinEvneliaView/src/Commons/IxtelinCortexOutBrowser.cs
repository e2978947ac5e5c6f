/*
 * Hands a URL to the operating system through Process.Start and logs any failure.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Diagnostics;

namespace Ixtelin.Evnelia.View.Commons
{
	public class IxtelinCortexOutBrowser
	{
		public void Open(string url)
		{
			try
			{
				Process.Start(url);
			}
			catch (Exception e)
			{
				// The exception is logged, not rethrown, so callers get no failure signal.
				UtilityHelper.PrintLog(string.Format("[IxtelinCortexOutBrowser] Open failed.\r\n{0}", e), null, true);
			}
		}
	}
}
