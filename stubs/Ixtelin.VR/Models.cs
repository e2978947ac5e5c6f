// Stand-in for the maker's VR store client library (Ixtelin.VR), which no registry serves:
// the store's product, package, dependency and device models as the program reads them.
using System.Collections.Generic;

namespace Ixtelin.VR
{
    public partial class Product
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public ProductCover Cover { get; set; }
        public List<ProductCategories> Categories { get; set; }
        public ProductPackage Package { get; set; }
    }

    public class ProductCover
    {
        public string Big { get; set; }
        public string Normal { get; set; }
    }

    public class ProductPackage
    {
        public ProductPackageFormats Format { get; set; }
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        public string SilentInstallParameter { get; set; }
        public string SilentUninstallParameter { get; set; }
        public string InstallPathParameterFormat { get; set; }
        public string LauncherPath { get; set; }
        public string LaunchParameter { get; set; }
        public string UninstallerPath { get; set; }
        public List<Dependency> Dependencies { get; set; }
    }

    /// <summary>An installer a product needs first; the registry key tells whether it is installed.</summary>
    public class Dependency
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DownloadUrl { get; set; }
        public string SilentInstallParameter { get; set; }
        public string DetectionRegister64 { get; set; }
        public string DetectionRegister32 { get; set; }
    }

    public class Device
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public string Name { get; set; }
        public string InfoUrl { get; set; }
    }
}
