using Ixtelin.Evnelia.Model.Community;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Ixtelin.Evnelia.Services.Community
{
    public static class MediaFileService
    {
        public static IEnumerable<ImageFileInfo> GetImageFiles(string rootPath, string searchPattern = "*")
        {
            DirectoryInfo rootDir = new DirectoryInfo(rootPath);
            var sFiles = rootDir.EnumerateFiles(searchPattern, SearchOption.AllDirectories);

            foreach (var f in sFiles)
            {
                if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                    && (f.Attributes & FileAttributes.System) != FileAttributes.System
                    && (f.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)
                {
                    yield return new ImageFileInfo
                    {
                        Name = Path.GetFileNameWithoutExtension(f.FullName),
                        FullPath = f.FullName,
                        CreationTime = f.CreationTime,
                        DirectoryName = f.Directory.Name,
                        DirectoryPath = f.DirectoryName,
                        PreviewUriSource = f.FullName
                    };
                }
            }
        }

        public static IEnumerable<VideoFileInfo> GetVideoFiles(string rootPath, params string[] fileExtensions)
        {
            DirectoryInfo rootDir = new DirectoryInfo(rootPath);
            var files = rootDir.EnumerateFiles("*", SearchOption.AllDirectories).Where(@file => fileExtensions.Contains(@file.Extension, StringComparer.OrdinalIgnoreCase));

            foreach (var f in files)
            {
                if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                    && (f.Attributes & FileAttributes.System) != FileAttributes.System
                    && (f.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)
                {
                    var thumbnailPath = string.Format(@"{0}\{1}.png", Path.GetDirectoryName(f.FullName), Path.GetFileNameWithoutExtension(f.FullName));
                    yield return new VideoFileInfo
                    {
                        Name = Path.GetFileNameWithoutExtension(f.FullName),
                        FullPath = f.FullName,
                        CreationTime = f.CreationTime,
                        DirectoryName = f.Directory.Name,
                        DirectoryPath = f.DirectoryName,
                        PreviewUriSource = thumbnailPath
                    };
                }
            }
        }

        public static IEnumerable<MediaFileInfo> GetRecordingFiles(string rootPath, string[] imageExtensions, string[] videoExtensions, string gameName = "")
        {
            DirectoryInfo rootDir = new DirectoryInfo(rootPath.TrimEnd(new[] { '\\' }) + @"\Screenshots\" + gameName);
            DirectoryInfo videoRootDir = new DirectoryInfo(rootPath.TrimEnd(new[] { '\\' }) + @"\Videos\" + gameName);

            if (rootDir.Exists)
            {
                var files = rootDir.EnumerateFiles("*", SearchOption.AllDirectories);
                foreach (var f in files)
                {
                    if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                        && (f.Attributes & FileAttributes.System) != FileAttributes.System
                        && (f.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary
                        && (imageExtensions.Contains(f.Extension.ToLower())))
                    {
                        yield return new ImageFileInfo
                        {
                            Name = Path.GetFileNameWithoutExtension(f.FullName),
                            FullPath = f.FullName,
                            CreationTime = f.CreationTime,
                            DirectoryName = f.Directory.Name,
                            DirectoryPath = f.DirectoryName,
                            PreviewUriSource = f.FullName
                        };
                    }
                }
            }

            if (videoRootDir.Exists)
            {
                var files = videoRootDir.EnumerateFiles("*", SearchOption.AllDirectories);
                foreach (var f in files)
                {
                    if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                        && (f.Attributes & FileAttributes.System) != FileAttributes.System
                        && (f.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary
                        && (videoExtensions.Contains(f.Extension.ToLower())))
                    {
                        var thumbnailPath = string.Format(@"{0}\{1}.png", Path.GetDirectoryName(f.FullName), Path.GetFileNameWithoutExtension(f.FullName));
                        yield return new VideoFileInfo
                        {
                            Name = Path.GetFileNameWithoutExtension(f.FullName),
                            FullPath = f.FullName,
                            CreationTime = f.CreationTime,
                            DirectoryName = f.Directory.Name,
                            DirectoryPath = f.DirectoryName,
                            PreviewUriSource = thumbnailPath
                        };
                    }
                }
            }
        }

        public static IEnumerable<DirectoryInfo> GetSubDirs(string rootPath)
        {
            DirectoryInfo rootDir = new DirectoryInfo(rootPath);
            var files = rootDir.EnumerateDirectories("*", SearchOption.AllDirectories);
            foreach (var f in files)
            {
                if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden
                    && (f.Attributes & FileAttributes.System) != FileAttributes.System
                    && (f.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)
                {
                    yield return f;
                }
            }
        }
    }
}
