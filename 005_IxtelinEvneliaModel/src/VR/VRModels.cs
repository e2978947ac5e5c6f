/*
 * Defines VR users, products and libraries that persist themselves as registry keys under a VR
 * branch of HKLM\SOFTWARE, plus a second store for products in an XML file. Each registry GetAll
 * opens its parent key writable, builds one object per readable subkey, and deletes any subkey
 * that fails to parse, so reading also prunes bad entries. The XML methods GetAll2, Save2 and
 * Delete2 go through LoadDBFile and SaveDBFile, which keep one backup copy beside the file and
 * fall back to it when the main file can't be loaded. A single static lock serializes all XML
 * access within the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Ixtelin.VR;

namespace Ixtelin.Evnelia.Model.VR
{
    /// <summary>
    /// Base for the registry-backed models: an integer ID plus Save and Delete, which each subclass
    /// implements against its own registry key.
    /// </summary>
    public abstract class VRModel
    {
        private Int32 _id;

        public Int32 ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public abstract void Save();
        public abstract void Delete();
    }

    /// <summary>
    /// A user identified by IxtelinID, with the list of product IDs attached to that user; in the
    /// registry each user is a subkey named after IxtelinID.
    /// </summary>
    public class VRUser : VRModel
    {
        private String _ixtelinID;
        /// <summary>
        /// Starts as an empty list so Products is never null on a new instance; GetAll replaces it
        /// with the list read from the registry.
        /// </summary>
        private List<Int32> _products = new List<Int32>();

        public String IxtelinID
        {
            get { return _ixtelinID; }
            set { _ixtelinID = value; }
        }

        public List<Int32> Products
        {
            get { return _products; }
        }

        /// <summary>
        /// Returns an empty list when the Users key doesn't exist. The key is opened writable only
        /// so that the catch below can delete entries it can't read.
        /// </summary>
        public static List<VRUser> GetAll()
        {
            List<VRUser> users = new List<VRUser>();
            using (RegistryKey userReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Users", true))
            {
                if (userReg == null)
                {
                    return users;
                }
                foreach (String userID in userReg.GetSubKeyNames())
                {
                    // A subkey named in GetSubKeyNames can be gone by the time it is opened, in
                    // which case OpenSubKey yields null and the entry is skipped.
                    using (RegistryKey userItemReg = userReg.OpenSubKey(userID))
                    {
                        if (userItemReg == null)
                        {
                            continue;
                        }
                        try
                        {
                            VRUser u = new VRUser { IxtelinID = (String)userItemReg.GetValue("IxtelinID") };
                            // OpenSubKey returns null when Contents is missing, so the
                            // GetSubKeyNames call below throws and the user is treated as
                            // malformed.
                            using (RegistryKey productsReg = userItemReg.OpenSubKey("Contents"))
                            {
                                // Each product is an empty subkey whose name is the product ID,
                                // e.g. subkeys "12" and "7" give [12, 7]; a subkey named "abc"
                                // makes Int32.Parse throw and the whole user is discarded.
                                u._products = productsReg.GetSubKeyNames().Select(p => Int32.Parse(p)).ToList();
                            }
                            users.Add(u);

                        }
                        catch
                        {
                            // Any read failure removes the user's entire subtree; false stops
                            // DeleteSubKeyTree from throwing if the key is already gone.
                            userReg.DeleteSubKeyTree(userID, false);
                        }
                    }
                }
            }
            return users;
        }

        public static VRUser Get(Int32 id)
        {
            return null;
        }

        /// <summary>
        /// CreateSubKey opens each level of the path or creates it when missing, so Save works on a
        /// machine with no existing VR keys. IxtelinID names the user's key and must be non-null.
        /// </summary>
        public override void Save()
        {
            using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE", true))
            using (RegistryKey ixtelin = hklm.CreateSubKey("Ixtelin"))
            using (RegistryKey cortex = ixtelin.CreateSubKey("IxtelinCortex"))
            using (RegistryKey vr = cortex.CreateSubKey("VR"))
            using (RegistryKey users = vr.CreateSubKey("Users"))
            using (RegistryKey user = users.CreateSubKey(IxtelinID))
            {
                user.SetValue("IxtelinID", IxtelinID);
                // Clearing Contents first makes the stored product set match _products exactly, so
                // IDs removed from the list don't linger; false keeps this from throwing on a
                // first save.
                user.DeleteSubKeyTree("Contents", false);
                using (RegistryKey contents = user.CreateSubKey("Contents"))
                {
                    // A null list is written as no products rather than failing.
                    foreach (Int32 productID in _products ?? new List<Int32>())
                    {
                        // Only the key's existence matters; the subkey is created with no values
                        // and closed at once.
                        using (RegistryKey productID2 = contents.CreateSubKey(productID.ToString()))
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the user's whole subtree; does nothing if the Users key is missing and, because
        /// of false, doesn't throw if the user's key is missing.
        /// </summary>
        public override void Delete()
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Users", true))
            {
                if (reg == null)
                {
                    return;
                }
                reg.DeleteSubKeyTree(IxtelinID, false);
            }
        }
    }

    /// <summary>
    /// Plain holder for a product's install, launch and uninstall settings; each property maps to a
    /// registry value or XML element of the same name under Package.
    /// </summary>
    public class VRPackage
    {
        private Version _version;
        private String _silentInstallParameter;
        private String _silentUninstallParameter;
        private String _installPathParameterFormat;
        private String _launcherPath;
        private String _launchParameter;
        private String _uninstallerPath;
        private ProductPackageFormats _foramt;

        public Version Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public String SilentInstallParameter
        {
            get { return _silentInstallParameter; }
            set { _silentInstallParameter = value; }
        }

        public String SilentUninstallParameter
        {
            get { return _silentUninstallParameter; }
            set { _silentUninstallParameter = value; }
        }

        public String InstallPathParameterFormat
        {
            get { return _installPathParameterFormat; }
            set { _installPathParameterFormat = value; }
        }

        public String LauncherPath
        {
            get { return _launcherPath; }
            set { _launcherPath = value; }
        }

        public String LaunchParameter
        {
            get { return _launchParameter; }
            set { _launchParameter = value; }
        }

        public String UninstallerPath
        {
            get { return _uninstallerPath; }
            set { _uninstallerPath = value; }
        }

        public ProductPackageFormats Format
        {
            get { return _foramt; }
            set { _foramt = value; }
        }
    }

    /// <summary>
    /// A product stored either as a registry key named after its ID under Contents, or as a Product
    /// element in the XML file; both stores hold the same fields, but IsNeedUpdating is 1/0 in the
    /// registry and True/False in XML.
    /// </summary>
    public class VRProduct : VRModel
    {
        private String _name;
        private String _rootName;
        private Int32 _libraryID;
        private String _libraryContentFolderName;
        private VRPackage _package;
        private VRProductStatuses _status;
        private Boolean _isNeedUpdating;

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public String RootName
        {
            get { return _rootName; }
            set { _rootName = value; }
        }

        public Int32 LibraryID
        {
            get { return _libraryID; }
            set { _libraryID = value; }
        }

        public String LibraryContentFolderName
        {
            get { return _libraryContentFolderName; }
            set { _libraryContentFolderName = value; }
        }

        public VRPackage Package
        {
            get { return _package; }
            set { _package = value; }
        }

        public VRProductStatuses Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Boolean IsNeedUpdating
        {
            get { return _isNeedUpdating; }
            set { _isNeedUpdating = value; }
        }

        public VRProduct()
        {
        }

        /// <summary>
        /// Copies the ID, name and package settings from p; RootName, LibraryID,
        /// LibraryContentFolderName, Status and IsNeedUpdating keep their defaults. Version.Parse
        /// throws if the package version string is null or malformed, so construction fails rather
        /// than producing a package with no version.
        /// </summary>
        public VRProduct(Product p)
        {
            this.ID = p.ID;
            this.Name = p.Name;
            var packageInfo = p.Package;
            this.Package = new VRPackage()
            {
                Format = packageInfo.Format,
                SilentInstallParameter = packageInfo.SilentInstallParameter,
                SilentUninstallParameter = packageInfo.SilentUninstallParameter,
                InstallPathParameterFormat = packageInfo.InstallPathParameterFormat,
                LauncherPath = packageInfo.LauncherPath,
                LaunchParameter = packageInfo.LaunchParameter,
                UninstallerPath = packageInfo.UninstallerPath,
                Version = Version.Parse(packageInfo.Version),
            };
        }

        /// <summary>
        /// Same pattern as VRUser.GetAll: missing key gives an empty list, and any entry that can't
        /// be fully read is deleted from the registry.
        /// </summary>
        public static List<VRProduct> GetAll()
        {
            List<VRProduct> products = new List<VRProduct>();
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Contents", true))
            {
                if (reg == null)
                {
                    return products;
                }
                foreach (String productIDStr in reg.GetSubKeyNames())
                {
                    using (RegistryKey productReg = reg.OpenSubKey(productIDStr))
                    {
                        if (productReg == null)
                        {
                            continue;
                        }
                        try
                        {
                            // Each cast throws on a missing value: GetValue returns null, and an
                            // (Int32) cast of null or of a string-typed value fails. Enum.Parse
                            // throws on a name that isn't a defined member, so a Status value that
                            // isn't a member name also discards the product.
                            VRProduct p = new VRProduct
                                {
                                    ID = (Int32)productReg.GetValue("ID"),
                                    Name = (String)productReg.GetValue("Name"),
                                    RootName = (String)productReg.GetValue("RootName"),
                                    Status = (VRProductStatuses)Enum.Parse(typeof(VRProductStatuses), (String)productReg.GetValue("Status")),
                                    LibraryID = (Int32)productReg.GetValue("LibraryID"),
                                    LibraryContentFolderName = (String)productReg.GetValue("LibraryContentFolderName"),
                                    IsNeedUpdating = (Int32)productReg.GetValue("IsNeedUpdating") == 1,
                                };
                            // A missing Package subkey yields null, so the first GetValue below
                            // throws and the product is deleted like any other malformed entry.
                            using (RegistryKey packageReg = productReg.OpenSubKey("Package"))
                            {
                                p.Package = new VRPackage()
                                    {
                                        InstallPathParameterFormat = (String)packageReg.GetValue("InstallPathParameterFormat"),
                                        SilentInstallParameter = (String)packageReg.GetValue("SilentInstallParameter"),
                                        SilentUninstallParameter = (String)packageReg.GetValue("SilentUninstallParameter"),
                                        Version = Version.Parse((String)packageReg.GetValue("Version")),
                                        LauncherPath = (String)packageReg.GetValue("LauncherPath"),
                                        LaunchParameter = (String)packageReg.GetValue("LaunchParameter"),
                                        UninstallerPath = (String)packageReg.GetValue("UninstallerPath"),
                                        Format = (ProductPackageFormats)Enum.Parse(typeof(ProductPackageFormats), (String)packageReg.GetValue("Format")),
                                    };
                            }
                            products.Add(p);
                        }
                        catch
                        {
                            reg.DeleteSubKeyTree(productIDStr, false);
                        }
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// Writes a document whose root is an empty Contents element; going through SaveDBFile
        /// means an existing file at path would be moved to the backup rather than lost.
        /// </summary>
        public static void CreateEmptyDBFile(string path)
        {
            SaveDBFile(new XDocument(new XElement("Contents")), path);
        }

        /// <summary>
        /// Shared by all XML methods of every instance. C# lock is reentrant on the same thread, so
        /// LoadDBFile and SaveDBFile can take it again inside Save2, Delete2 and GetAll2 without
        /// deadlocking. It only orders threads within this process.
        /// </summary>
        private static readonly object _configLock = new object();

        /// <summary>
        /// A missing file returns an empty list without creating the file. Otherwise every element
        /// under the root is parsed; elements that fail are removed, and the document is written
        /// back, so reading also prunes the file and rotates its backup.
        /// </summary>
        public static List<VRProduct> GetAll2(string dbPath)
        {
            List<VRProduct> products = new List<VRProduct>();
            if (!File.Exists(dbPath))
            {
                return products;
            }
            // The lock covers the whole try statement, so load, prune and save happen as one step.
            // The outer catch swallows any failure, and the method then returns whatever products
            // were collected before it.
            lock (_configLock)
            try
            {
                XDocument doc = LoadDBFile(dbPath);
                // ToList takes a snapshot so that removing a bad element inside the loop doesn't
                // disturb the enumeration.
                foreach (XElement ele in doc.Root.Elements().ToList())
                {
                    try
                    {
                        // A missing child element makes Element return null and .Value throw, so
                        // an incomplete element counts as malformed. Boolean.Parse accepts the
                        // True/False text Save2 writes, in any letter case.
                        VRProduct p = new VRProduct
                        {
                            ID = Int32.Parse(ele.Element("ID").Value),
                            Name = ele.Element("Name").Value,
                            RootName = ele.Element("RootName").Value,
                            Status = (VRProductStatuses)Enum.Parse(typeof(VRProductStatuses), ele.Element("Status").Value),
                            LibraryID = Int32.Parse(ele.Element("LibraryID").Value),
                            LibraryContentFolderName = ele.Element("LibraryContentFolderName").Value,
                            IsNeedUpdating = Boolean.Parse(ele.Element("IsNeedUpdating").Value),
                        };
                        var eleP = ele.Element("Package");
                        p.Package = new VRPackage
                        {
                            InstallPathParameterFormat = eleP.Element("InstallPathParameterFormat").Value,
                            SilentInstallParameter = eleP.Element("SilentInstallParameter").Value,
                            SilentUninstallParameter = eleP.Element("SilentUninstallParameter").Value,
                            Version = Version.Parse(eleP.Element("Version").Value),
                            LauncherPath = eleP.Element("LauncherPath").Value,
                            LaunchParameter = eleP.Element("LaunchParameter").Value,
                            UninstallerPath = eleP.Element("UninstallerPath").Value,
                            Format = (ProductPackageFormats)Enum.Parse(typeof(ProductPackageFormats), eleP.Element("Format").Value),
                        };
                        products.Add(p);
                    }
                    catch { ele.Remove(); }
                }
                // Runs even when nothing was removed, so each successful read rewrites the file
                // and replaces the backup with the previous contents.
                SaveDBFile(doc, dbPath);
            }
            catch { }
            return products;
        }

        public static VRProduct Get(Int32 id)
        {
            return null;

        }

        /// <summary>
        /// Builds the key path level by level like VRUser.Save and overwrites any values already
        /// under this ID. The ?? String.Empty guards exist because RegistryKey.SetValue rejects a
        /// null value; Package and its Version have no guard and must be non-null.
        /// </summary>
        public override void Save()
        {
            using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE", true))
            using (RegistryKey ixtelin = hklm.CreateSubKey("Ixtelin"))
            using (RegistryKey cortex = ixtelin.CreateSubKey("IxtelinCortex"))
            using (RegistryKey vr = cortex.CreateSubKey("VR"))
            using (RegistryKey products = vr.CreateSubKey("Contents"))
            using (RegistryKey product = products.CreateSubKey(this.ID.ToString()))
            {
                // An Int32 is stored as a DWORD, which is what the (Int32) casts in GetAll expect.
                product.SetValue("ID", this.ID);
                product.SetValue("Name", Name ?? String.Empty);
                product.SetValue("RootName", RootName ?? String.Empty);
                product.SetValue("LibraryID", LibraryID);
                product.SetValue("LibraryContentFolderName", LibraryContentFolderName ?? String.Empty);
                product.SetValue("Status", Status.ToString() ?? String.Empty);
                product.SetValue("IsNeedUpdating", IsNeedUpdating ? 1 : 0);
                var package = this.Package;
                using (RegistryKey packageSub = product.CreateSubKey("Package"))
                {
                    packageSub.SetValue("InstallPathParameterFormat", package.InstallPathParameterFormat ?? String.Empty);
                    packageSub.SetValue("SilentInstallParameter", package.SilentInstallParameter ?? String.Empty);
                    packageSub.SetValue("SilentUninstallParameter", package.SilentUninstallParameter ?? String.Empty);
                    packageSub.SetValue("Version", package.Version.ToString());
                    packageSub.SetValue("LauncherPath", package.LauncherPath ?? String.Empty);
                    packageSub.SetValue("LaunchParameter", package.LaunchParameter ?? String.Empty);
                    packageSub.SetValue("UninstallerPath", package.UninstallerPath ?? String.Empty);
                    packageSub.SetValue("Format", package.Format.ToString());
                }
            }
        }

        /// <summary>
        /// Upsert into the XML file by ID, done under the shared lock so a concurrent load or save
        /// can't interleave. A missing file is first created empty, which also lets LoadDBFile
        /// succeed.
        /// </summary>
        public void Save2(String dbPath)
        {
            lock (_configLock)
            {
            if (!File.Exists(dbPath))
            {
                CreateEmptyDBFile(dbPath);
            }
            var package = this.Package;
            XDocument doc = LoadDBFile(dbPath);
            XElement docEle = doc.Root;
            // Element names and nesting mirror what GetAll2 reads back; null strings become empty
            // elements, while Package and its Version must be non-null.
            XElement element = new XElement(
                "Product",
                new XElement("ID", this.ID),
                new XElement("Name", this.Name ?? String.Empty),
                new XElement("RootName", this.RootName ?? String.Empty),
                new XElement("LibraryID", this.LibraryID),
                new XElement("LibraryContentFolderName", this.LibraryContentFolderName ?? String.Empty),
                new XElement("Status", Status.ToString() ?? String.Empty),
                new XElement("IsNeedUpdating", IsNeedUpdating.ToString()),
                new XElement("Package",
                    new XElement("InstallPathParameterFormat", package.InstallPathParameterFormat ?? String.Empty),
                    new XElement("SilentInstallParameter", package.SilentInstallParameter ?? String.Empty),
                    new XElement("SilentUninstallParameter", package.SilentUninstallParameter ?? String.Empty),
                    new XElement("Version", package.Version.ToString()),
                    new XElement("LauncherPath", package.LauncherPath ?? String.Empty),
                    new XElement("LaunchParameter", package.LaunchParameter ?? String.Empty),
                    new XElement("UninstallerPath", package.UninstallerPath ?? String.Empty),
                    new XElement("Format", package.Format.ToString())
                    )
                );
            // Linear search by ID. An element without a parseable ID element makes Int32.Parse or
            // .Value throw out of Save2, since nothing here catches it.
            foreach (XElement ele in docEle.Elements())
            {
                var id = Int32.Parse(ele.Element("ID").Value);
                if (id == ID)
                {
                    // Replaces only the first element with a matching ID, e.g. saving ID 5 when
                    // the file holds IDs 3 and 5 replaces the second element and leaves the count
                    // at two. Returning right after ReplaceWith keeps the loop from going on over
                    // a modified collection.
                    ele.ReplaceWith(element);
                    SaveDBFile(doc, dbPath);
                    return;
                }
            }
            // No match found, so the product is appended at the end of the root.
            docEle.Add(element);
            SaveDBFile(doc, dbPath);
            }
        }

        /// <summary>
        /// Removes only the registry entry; the XML entry is removed by Delete2.
        /// </summary>
        public override void Delete()
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Contents", true))
            {
                if (reg == null)
                {
                    return;
                }
                reg.DeleteSubKeyTree(ID.ToString(), false);
            }
        }

        /// <summary>
        /// Removes the first element whose ID matches and rewrites the file, even when nothing
        /// matched. A missing file is first created empty so the load and save still succeed.
        /// </summary>
        public void Delete2(String dbPath)
        {
            lock (_configLock)
            {
            if (!File.Exists(dbPath))
            {
                CreateEmptyDBFile(dbPath);
            }
            XDocument doc = LoadDBFile(dbPath);
            foreach (XElement ele in doc.Root.Elements())
            {
                var id = Int32.Parse(ele.Element("ID").Value);
                if (id == ID)
                {
                    ele.Remove();
                    // Stopping right after Remove avoids continuing to enumerate a collection that
                    // has just changed.
                    break;
                }
            }
            SaveDBFile(doc, dbPath);
            }
        }

        /// <summary>
        /// Tries three sources in order: the file itself, then the backup copied over the file and
        /// loaded, then a new in-memory document with an empty Contents root that is not written to
        /// disk. Each failure, including a missing backup making File.Copy throw, is swallowed so
        /// the method always returns a usable document.
        /// </summary>
        private static XDocument LoadDBFile(string path)
        {
            XDocument doc = null;
            try
            {
                lock (_configLock)
                    doc = XDocument.Load(path);
                return doc;
            }
            catch { }
            string backupPath = GetDBFileBackupPath(path);
            try
            {
                lock (_configLock)
                {
                    // Overwriting path with the backup means the next SaveDBFile rotates from a
                    // readable file instead of moving an unreadable one into the backup slot.
                    File.Copy(backupPath, path, true);
                    doc = XDocument.Load(path);
                }
                return doc;
            }
            catch { }
            doc = new XDocument(
                new XElement("Contents")
                );
            return doc;
        }

        /// <summary>
        /// Rotates before writing: old backup deleted, current file moved to the backup name, then
        /// the new document saved. If doc.Save fails after the move, path is missing but the backup
        /// holds the last good contents, which LoadDBFile restores on the next load.
        /// </summary>
        private static void SaveDBFile(XDocument doc, string path)
        {
            string backupPath = GetDBFileBackupPath(path);
            lock (_configLock)
            {
                if (File.Exists(backupPath))
                {
                    File.Delete(backupPath);
                }
                if (File.Exists(path))
                {
                    File.Move(path, backupPath);
                }
                doc.Save(path);
            }
        }

        /// <summary>
        /// Appends a fixed suffix to the full path, e.g. products.xml becomes products.xml.backup
        /// in the same directory.
        /// </summary>
        private static string GetDBFileBackupPath(string path)
        {
            return path + ".backup";
        }
    }

    /// <summary>
    /// A library is an ID and a Path stored as a registry key named after the ID under Libraries.
    /// </summary>
    public class VRLibrary : VRModel
    {
        private String _path;

        public String Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Same read-and-prune pattern as the other GetAll methods: a missing parent key gives an
        /// empty list, and entries whose ID or Path can't be cast are deleted.
        /// </summary>
        public static List<VRLibrary> GetAll()
        {
            List<VRLibrary> libraries = new List<VRLibrary>();
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Libraries", true))
            {
                if (reg == null)
                {
                    return libraries;
                }
                foreach (String libraryIDStr in reg.GetSubKeyNames())
                {
                    using (RegistryKey libraryReg = reg.OpenSubKey(libraryIDStr))
                    {
                        if (libraryReg == null)
                        {
                            continue;
                        }
                        try
                        {
                            VRLibrary l = new VRLibrary
                            {
                                ID = (Int32)libraryReg.GetValue("ID"),
                                Path = (String)libraryReg.GetValue("Path"),
                            };
                            libraries.Add(l);
                        }
                        catch
                        {
                            reg.DeleteSubKeyTree(libraryIDStr, false);
                        }
                    }
                }
            }
            return libraries;
        }

        /// <summary>
        /// Returns null when the Libraries key or the ID's subkey is missing, or when the entry
        /// can't be read; in the last case the entry is also deleted. For id 3 the subkey read is
        /// Libraries\3. The parent key is opened first so the catch has a writable key to delete
        /// from.
        /// </summary>
        public static VRLibrary Get(Int32 id)
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Libraries", true))
            {
                if (reg == null)
                {
                    return null;
                }
                using (RegistryKey libraryReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Libraries\" + id.ToString(), true))
                {
                    if (libraryReg == null)
                    {
                        return null;
                    }
                    try
                    {
                        VRLibrary l = new VRLibrary
                        {
                            ID = (Int32)libraryReg.GetValue("ID"),
                            Path = (String)libraryReg.GetValue("Path"),
                        };
                        return l;
                    }
                    catch
                    {
                        reg.DeleteSubKeyTree(id.ToString(), false);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the key path as needed and overwrites ID and Path; Path is written without a
        /// null guard, so it must be non-null for SetValue to accept it.
        /// </summary>
        public override void Save()
        {
            using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE", true))
            using (RegistryKey ixtelin = hklm.CreateSubKey("Ixtelin"))
            using (RegistryKey cortex = ixtelin.CreateSubKey("IxtelinCortex"))
            using (RegistryKey vr = cortex.CreateSubKey("VR"))
            using (RegistryKey libraries = vr.CreateSubKey("Libraries"))
            using (RegistryKey library = libraries.CreateSubKey(this.ID.ToString()))
            {
                library.SetValue("ID", this.ID);
                library.SetValue("Path", this.Path);
            }
        }

        /// <summary>
        /// Removes the library's key by ID; a missing parent key or a missing entry is not an
        /// error.
        /// </summary>
        public override void Delete()
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex\VR\Libraries", true))
            {
                if (reg == null)
                {
                    return;
                }
                reg.DeleteSubKeyTree(ID.ToString(), false);
            }
        }
    }
}
