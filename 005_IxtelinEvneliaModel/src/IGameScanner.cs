/*
 * Declares an async lookup of a game name from a file path.
 */
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model
{
	public interface IGameScanner
	{
		Task<string> GetGameName(string filePath);
	}
}
