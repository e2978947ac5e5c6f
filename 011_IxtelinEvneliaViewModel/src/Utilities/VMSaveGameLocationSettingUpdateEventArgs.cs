using System.Collections.Generic;
using Ixtelin.Evnelia.Model.Utilities;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
	/// <summary>
	/// The event arguments when prepare updating the save games location settings
	/// </summary>
	public class VMSaveGameLocationSettingUpdateEventArgs : System.EventArgs
	{
		/// <summary>
		/// Game save pathes that need to update
		/// </summary>
		public List<GameSavePathInfo> OldSavePathes { get { return _oldSavePathes; } }
		List<GameSavePathInfo> _oldSavePathes = new List<GameSavePathInfo>();

		/// <summary>
		/// The new pathes that use to replcae the old save pathes
		/// </summary>
		public List<GameSavePathInfo> NewSavePathes { get { return _newSavePathes; } }
		List<GameSavePathInfo> _newSavePathes = new List<GameSavePathInfo>();

		/// <summary>
		/// Constructor
		/// </summary>
		public VMSaveGameLocationSettingUpdateEventArgs()
			: this(null, null)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="olds"></param>
		/// <param name="news"></param>
		public VMSaveGameLocationSettingUpdateEventArgs(IEnumerable<GameSavePathInfo> olds, IEnumerable<GameSavePathInfo> news)
		{
			if (olds != null)
			{
				this.OldSavePathes.AddRange(olds);
			}
			if (news != null)
			{
				this.NewSavePathes.AddRange(news);
			}
		}
	}
}
