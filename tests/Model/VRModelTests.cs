/*
 * Exercises the VR model: products saved to and read from an XML contents database, the
 * dependencies a product wrapper keeps for installation, and the folder names a library wrapper
 * picks for new products. xUnit makes a new instance for each test, so each test gets its own
 * temporary directory, created in the constructor and removed with its contents in Dispose.
 * NewProduct builds products with a fixed package, so round trips can be checked field by field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.VR;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Model
{
    public class VRModelTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "model-vr-" + Guid.NewGuid().ToString("N"));

        public VRModelTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The delete is recursive because tests leave the database and library folders behind.
            Directory.Delete(_dir, true);
        }

        private static VRProduct NewProduct(int id, string name, VRProductStatuses status)
        {
            return new VRProduct
            {
                ID = id, Name = name, RootName = name, LibraryID = 1, LibraryContentFolderName = "Games", Status = status,
                Package = new VRPackage { Version = new Version(1, 2), Format = ProductPackageFormats.Zip, LauncherPath = "run.exe" }
            };
        }

        [Fact]
        public void ContentsDatabaseKeepsOneEntryPerProductAndDropsBrokenOnes()
        {
            string db = Path.Combine(_dir, "Contents.db");
            NewProduct(7, "Space", VRProductStatuses.Installing).Save2(db);
            NewProduct(8, "Sea", VRProductStatuses.Installed).Save2(db);
            // Product 7 is saved a second time with a new status; the later save replaces its
            // entry rather than adding one, as the count of two below shows.
            NewProduct(7, "Space", VRProductStatuses.Installed).Save2(db);

            XDocument doc = XDocument.Load(db);
            // A Product element holding only an ID is appended to the file directly; reading must
            // skip it, so only IDs 7 and 8 come back.
            doc.Root.Add(new XElement("Product", new XElement("ID", "9")));
            doc.Save(db);

            List<VRProduct> all = VRProduct.GetAll2(db);
            Assert.Equal(new[] { 7, 8 }, all.Select(p => p.ID).OrderBy(i => i));
            VRProduct space = all.Single(p => p.ID == 7);
            Assert.Equal(VRProductStatuses.Installed, space.Status);
            Assert.Equal(new Version(1, 2), space.Package.Version);
            Assert.Equal(ProductPackageFormats.Zip, space.Package.Format);
            // The file is down to two elements, so reading also removed the broken entry from the
            // file, not just from the returned list.
            Assert.Equal(2, XDocument.Load(db).Root.Elements().Count());

            all.Single(p => p.ID == 8).Delete2(db);
            // After deleting product 8, only 7 is read back from the file.
            Assert.Equal(new[] { 7 }, VRProduct.GetAll2(db).Select(p => p.ID));
        }

        [Fact]
        public void PreparingAProductWithoutDependenciesDropsEarlierOnes()
        {
            var wrapper = new VRProductWrapper(NewProduct(7, "Space", VRProductStatuses.Installed));
            var withDependency = new Product { ID = 7, Cover = new ProductCover(), Package = new ProductPackage { Dependencies = new List<Dependency> { new Dependency { ID = 1 } } } };
            wrapper.PrepareInstallation(withDependency);
            Assert.Single(wrapper.RequiredDependencies);

            // Preparing again with a package that has no dependencies must clear the list left by
            // the first call, leaving null.
            wrapper.PrepareInstallation(new Product { ID = 7, Cover = new ProductCover(), Package = new ProductPackage() });
            Assert.Null(wrapper.RequiredDependencies);
        }

        [Fact]
        public void NewProductFolderNamesAreUniqueAndValid()
        {
            var library = new VRLibraryWrapper(new VRLibrary { ID = 1, Path = _dir });
            // The name contains a slash, which no folder name may hold.
            var game = new Product { ID = 42, Name = "Space / Race", Categories = new List<ProductCategories> { ProductCategories.Games } };
            string first = library.GetNewProductRootName(game);
            Assert.DoesNotContain('/', first);

            // Creating the folder under ContentPath/Games takes the first name, so the next call
            // for the same game appends _1.
            Directory.CreateDirectory(Path.Combine(library.ContentPath, "Games", first));
            Assert.Equal(first + "_1", library.GetNewProductRootName(game));

            // A name made only of an invalid character is expected to give the product ID, 43, as
            // the folder name; the content folder follows the category.
            var app = new Product { ID = 43, Name = "/", Categories = new List<ProductCategories> { ProductCategories.Applications } };
            Assert.Equal("Applications", library.GetProductContentFolderName(app));
            Assert.Equal("43", library.GetNewProductRootName(app));
        }
    }
}
