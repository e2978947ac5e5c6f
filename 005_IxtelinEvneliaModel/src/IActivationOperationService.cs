/*
 * Declares Verify and key activation, which returns a bool result.
 */
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model
{
	public interface IActivationOperationService
	{
		Task Verify();

		Task<bool> Active(string key);
	}
}
