/*
 * Three stages a boost shows: not boosted, boosting and boosted.
 */
namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// 加速状态：未加速、加速中、已加速
    /// </summary>
    public enum BoostStatuses
    {
        Normal,
        Entering,
        Entered
    }
}
