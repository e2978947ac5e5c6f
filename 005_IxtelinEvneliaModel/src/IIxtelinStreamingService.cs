/*
 * Declares async Login and FoundStreaming, which returns IxtelinTVInfo from a title, tag and
 * description.
 */
using Ixtelin.Evnelia.Model.FPS;
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model
{
	public interface IIxtelinStreamingService
	{
		Task<bool> Login();

		Task<IxtelinTVInfo> FoundStreaming(string title, string tag, string description);
	}
}
