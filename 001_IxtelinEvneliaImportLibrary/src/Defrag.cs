namespace Ixtelin.Evnelia.ImportLibrary
{
    public class Defrag
    {
        /// <summary>
        /// Gets or Sets the device name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the device target.
        /// </summary>
        public string Target { get; set; }
    }
}
