/*
 * Holds one game cover as three image address strings of different sizes.
 */
namespace Ixtelin.GameStore.Models
{
    internal class InnerGameCover
    {
        public string FullImageUrl { get; set; }

        public string BigImageUrl { get; set; }

        public string SmallImageUrl { get; set; }
    }
}
