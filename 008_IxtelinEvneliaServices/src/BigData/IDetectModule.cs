/*
 * Base contract that every detect module interface here extends. A module is given a
 * DataCaptureService and a directory, exposes an Id, and writes its Avro data to a file, with a
 * Try form that returns a bool.
 */
using Ixtelin.Evnelia.Common.Avro;
using Ixtelin.DCS.Avro;
using Ixtelin.DCS;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IDetectModule
    {
        void Initlize(DataCaptureService service, string directory);
        Task SerializeAvroDataToFileAync();
        Task<bool> TrySerializeAvroDataToFileAync();

        string Id { get; }
        string Directory { get; }
    }
}
