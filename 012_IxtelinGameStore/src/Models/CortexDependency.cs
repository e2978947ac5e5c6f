/*
 * Plain data shapes for three downloadable dependencies, each giving a download URL, MD5 checksum
 * string, version and name, with no change notification raised.
 */
namespace Ixtelin.GameStore.Models {
  using Ixtelin.WPF.Library;
  public class CortexDependency {
    public CortexDependencyItem Openh264 { get; set; }
    public CortexDependencyItem X264 { get; set; }
    public CortexDependencyItem X264_64 { get; set; }
  }
  public class CortexDependencyItem {
    public string DownLoadUrl { get; set; }
    public string MD5 { get; set; }
    public string Version { get; set; }
    public string Name { get; set; }
  }
}
