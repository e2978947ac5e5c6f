namespace Ixtelin.Evnelia.ImportLibrary
{
    public class BoostObject
    {
        /// <summary>
        /// Gets or sets whether need boost.
        /// </summary>
        public bool NeedBoost { get; set; }
    }
}
