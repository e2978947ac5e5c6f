using Newtonsoft.Json;
namespace Ixtelin.Evnelia.Services.VR
{
  public class VRSettings
  {
    public const int MaxCommentLength = 512;

    public VRSettings()
    {
    }
  }
}
