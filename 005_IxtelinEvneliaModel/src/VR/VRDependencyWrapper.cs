/*
 * Pairs one installer dependency with the product wrapper that needs it, and holds byte counters
 * for its download. Package file paths come from the parent library's dependency download folder
 * and the dependency ID, as one .exe path and one .tmp path. A registry check tests whether the
 * detection key for the current OS bitness exists.
 */
using System;
using System.IO;
using Ixtelin.VR;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.Model.VR
{
    public class VRDependencyWrapper
    {
        private Dependency _dependency;
        private VRProductWrapper _parent;
        private long _totalBytes;
        private long _downloadedBytes;

        public VRDependencyWrapper(Dependency dependency, VRProductWrapper parent)
        {
            _dependency = dependency;
            _parent = parent;
        }

        public Dependency Dependency
        {
            get { return _dependency; }
        }

        public VRProductWrapper Parent
        {
            get { return _parent; }
        }

        public long TotalBytes
        {
            get { return _totalBytes; }
            set { _totalBytes = value; }
        }

        public long DownloadedBytes
        {
            get { return _downloadedBytes; }
            set { _downloadedBytes = value; }
        }

        /// <summary>
        /// For a dependency with ID 42, this gives DependenciesDownloadingPath\42.exe, and
        /// PackageTmpPath gives 42.tmp in the same folder.
        /// </summary>
        public string PackagePath
        {
            get { return Path.Combine(_parent.Library.DependenciesDownloadingPath, string.Format("{0}.exe", _dependency.ID)); }
        }

        public string PackageTmpPath
        {
            get { return Path.Combine(_parent.Library.DependenciesDownloadingPath, string.Format("{0}.tmp", _dependency.ID)); }
        }

        /// <summary>
        /// Picks the 64-bit or 32-bit detection path based on OS bitness, then trims and lowercases
        /// it. It matches the path's prefix against each root hive's name plus a backslash. For
        /// example, HKEY_LOCAL_MACHINE\Software\X opens the subkey Software\X under LocalMachine.
        /// </summary>
        public bool IsRegistryExist()
        {
            string keypath = null;
            if (Environment.Is64BitOperatingSystem)
            {
                keypath = (_dependency.DetectionRegister64 ?? string.Empty).Trim().ToLowerInvariant();
            }
            else
            {
                keypath = (_dependency.DetectionRegister32 ?? string.Empty).Trim().ToLowerInvariant();
            }

            // A missing or blank detection path counts as not present.
            if (string.IsNullOrEmpty(keypath))
            {
                return false;
            }

            // The roots are tried in this order, and their Name values are the full HKEY_ names
            // used for prefix matching.
            RegistryKey[] roots = new RegistryKey[]
            {
                Registry.LocalMachine,
                Registry.CurrentUser,
                Registry.ClassesRoot,
                Registry.Users,
                Registry.CurrentConfig,
                Registry.PerformanceData
            };

            bool existed = false;

            try
            {
                foreach (RegistryKey root in roots)
                {
                    // The comparison ignores case, so the lowercased path still matches the
                    // uppercase hive names.
                    if (keypath.StartsWith(root.Name + @"\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string subkey = keypath.Substring(root.Name.Length + 1);
                        using (RegistryKey key = root.OpenSubKey(subkey))
                        {
                            if (key != null)
                            {
                                existed = true;
                                break;
                            }
                        }
                        // A root matched but its subkey is missing, so the method stops here
                        // without trying other roots. A path that names no known root also ends as
                        // false.
                        existed = false;
                        break;
                    }
                }
            }
            finally
            {
                foreach (RegistryKey root in roots)
                {
                    root.Dispose();
                }
            }

            return existed;
        }

        /// <summary>
        /// Does nothing if the package file is absent.
        /// </summary>
        public void DeletePackage()
        {
            string path = PackagePath;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Does nothing if the temporary package file is absent.
        /// </summary>
        public void DeletePackageTmp()
        {
            string path = PackageTmpPath;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
