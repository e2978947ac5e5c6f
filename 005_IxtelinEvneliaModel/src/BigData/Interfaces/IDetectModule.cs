/*
 * Base of every detect module here: Id, Directory, Initlize, and two async Avro serialize calls.
 */
using Ixtelin.DCS;
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IDetectModule
	{
		string Id
		{
			get;
		}

		string Directory
		{
			get;
		}

		void Initlize(DataCaptureService service, string directory);

		Task SerializeAvroDataToFileAync();

		Task<bool> TrySerializeAvroDataToFileAync();
	}
}
