/*
 * Distinguishes a file from a directory; File is 0 and the default.
 */
namespace Ixtelin.Evnelia.Model.System
{
    /// <summary>
    /// 文件系统类型
    /// </summary>
    public enum FileSystemType
    {
        File,
        Directory
    }
}
