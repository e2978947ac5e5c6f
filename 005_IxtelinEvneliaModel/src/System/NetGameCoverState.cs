/*
 * Cover comparison result: missing, changed or unchanged; NotExist is the default.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum NetGameCoverState
    {
        NotExist,
        Changed,
        NotChanged
    }
}
