/*
 * Extends the game store rating model with a settable Total number.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class RatingEx : Ixtelin.GameStore.Models.Rating
    {
        public double Total { get; set; }
    }
}
