/*
 * Groups up to three encoder download entries and converts each present entry into its
 * CortexDependencyItem form. GetCortexDependency builds a new container and fills only the slots
 * whose entries are set. The item class copies its four strings unchanged into the public model.
 */
namespace Ixtelin.GameStore.Models
{
    internal class InnerCortexDependency:InnerGameStoreResult
    {
        public InnerCortexDependencyItem Openh264 { get; set; }

        public InnerCortexDependencyItem X264 { get; set; }

        public InnerCortexDependencyItem X264_64 { get; set; }

        /// <summary>
        /// Each call returns a new CortexDependency and new item objects, so the result shares no
        /// objects with this instance.
        /// </summary>
        public CortexDependency GetCortexDependency()
        {
            CortexDependency cortexDependency = new CortexDependency();
            // A missing entry leaves its slot unset and is not replaced by an empty item, so
            // callers must still check each slot.
            if (Openh264!=null)
            {
                cortexDependency.Openh264 = Openh264.GetCortexDependencyItem();
            }
            if (X264!=null)
            {
                cortexDependency.X264 = X264.GetCortexDependencyItem();
            }
            if (X264_64!=null)
            {
                cortexDependency.X264_64 = X264_64.GetCortexDependencyItem();
            }
            return cortexDependency;
        }
    }

    internal class InnerCortexDependencyItem
    {
        public string DownLoadUrl { get; set; }
        public string MD5 { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Copies the four strings as they are, with no check on the URL, checksum or version
        /// format.
        /// </summary>
        public CortexDependencyItem GetCortexDependencyItem()
        {
            return new CortexDependencyItem()
            {
                DownLoadUrl = this.DownLoadUrl,
                MD5 = this.MD5,
                Version = this.Version,
                Name = this.Name
            };
        }
    }
}
