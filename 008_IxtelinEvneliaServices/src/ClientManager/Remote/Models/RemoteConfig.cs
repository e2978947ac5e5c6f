/*
 * Reply to the UI settings request: custom UI text and its version.
 */
namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
    class RemoteConfig : RemoteResponse
    {
        public string CustomUI { get; set; }

        public string CustomUIVersion { get; set; }
    }
}
