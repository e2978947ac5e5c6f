namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Boost others data.
    /// </summary>
    public class BoostOthers : BoostObject
    {
        /// <summary>
        /// Gets or Sets the object id.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or Sets the object name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the object description.
        /// </summary>
        public string Description { get; set; }
    }
}
