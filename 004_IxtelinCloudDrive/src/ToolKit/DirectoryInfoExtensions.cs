using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.CloudDrive.ToolKit
{
    /// <summary>
    /// Size of a local directory: all its files, subdirectories included.
    /// </summary>
    public static class DirectoryInfoExtensions
    {
        public static long Size(this DirectoryInfo directory)
        {
            return directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }

        public static Task<long> SizeTask(this DirectoryInfo directory)
        {
            return Task.Run(() => directory.Size());
        }
    }
}
