using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public enum CouponViewStatuses
    {
        Loading,
        Loaded,
        LoadFail
    }

    /// <summary>
    /// The in-app coupon page: its browser and the state it shows.
    /// </summary>
    public interface ICouponView
    {
        Chromium Browser { get; }

        CouponViewStatuses Status { get; set; }
    }
}
