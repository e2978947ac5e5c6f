/*
 * UI sound cues; None is last (4), and OKClick (0) is the default.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum SoundType
    {
        OKClick,
        Cancel,
        ItemChange,
        FalseClick,
        None
    }
}
