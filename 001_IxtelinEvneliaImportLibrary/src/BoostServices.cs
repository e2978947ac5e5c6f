namespace Ixtelin.Evnelia.ImportLibrary
{
    public class BoostServices : BoostObject
    {
        /// <summary>
        /// Gets or Sets the service name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets whether is a third service.
        /// </summary>
        public bool IsThirdService { get; set; }

        /// <summary>
        /// Gets or Sets the service description.
        /// </summary>
        public string Description { get; set; }

        public BoostServices()
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
        }
    }
}
