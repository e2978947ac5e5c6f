// Stand-in for the maker's VR store client library (Ixtelin.VR): the enums of its models.
namespace Ixtelin.VR
{
    /// <summary>A zip package is unpacked; any other runs as an installer (.exe).</summary>
    public enum ProductPackageFormats
    {
        Zip,
        Exe
    }

    /// <summary>All (0) asks for every category.</summary>
    public enum ProductCategories
    {
        All,
        Games,
        Applications,
        Game,
        Service
    }
}
