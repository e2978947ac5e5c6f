/*
 * Exposes a library wrapper's product count, used and available bytes, and space status to the
 * user interface. Each getter reads straight from the wrapper. The base agent relays the wrapper's
 * change notifications on the UI dispatcher, and the property names here match the wrapper's so
 * bindings refresh.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    public class VRLibraryAgent : VRModelAgent
    {
        /// <summary>
        /// The as cast gives null when the base wrapper is another type, and then every getter
        /// below throws.
        /// </summary>
        public VRLibraryWrapper Wrapper
        {
            get { return base.Wrapper as VRLibraryWrapper; }
        }

        public int ProductsCount
        {
            get { return Wrapper.ProductCount; }
        }

        public long UsedBytes
        {
            get { return Wrapper.UsedBytes; }
        }

        public long AvailableBytes
        {
            get { return Wrapper.AvailableBytes; }
        }

        public VRLibrarySpaceStatuses SpaceStatus
        {
            get { return Wrapper.SpaceStatus; }
        }

        public VRLibraryAgent(VRLibraryWrapper wrapper)
            : base(wrapper)
        {
        }
    }
}
