// Stand-in for the maker's data capture library (Ixtelin.DCS), which no registry serves:
// the service the usage-data detect modules are handed on start.
namespace Ixtelin.DCS
{
    public partial class DataCaptureService
    {
    }
}
