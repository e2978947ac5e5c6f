/*
 * Lays out a VR library under the model's root path: a Contents.db database file plus a
 * CortexVRContent tree. The tree holds download folders for products and dependencies and content
 * folders for games, applications, videos and photos. CreateDirectory builds whatever is missing,
 * DeleteDirectory removes the whole root, and GetNewProductRootName picks a unique folder name for
 * a product. The count and space properties raise notifications only on a real change, and the
 * base wrapper sends those on a background task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtelin.VR;

namespace Ixtelin.Evnelia.Model.VR
{
    public class VRLibraryWrapper : VRModelWrapper
    {
        public const string ContentFolderName_Games = "Games";
        public const string ContentFolderName_Applications = "Applications";
        public const string ContentFolderName_Videos = "Videos";
        public const string ContentFolderName_Photos = "Photos";

        /// <summary>
        /// The as cast gives null when the model is not a VRLibrary, and then every path property
        /// throws.
        /// </summary>
        public VRLibrary Model
        {
            get { return base.Model as VRLibrary; }
        }

        /// <summary>
        /// All paths below are recomputed from Model.Path on every read, so they follow a replaced
        /// model.
        /// </summary>
        public string ContentDBPath
        {
            get { return Path.Combine(this.Model.Path, "Contents.db"); }
        }

        public string ProductDownloadingPath
        {
            // The embedded backslashes are kept by Path.Combine. For example, the root D:\VR gives
            // D:\VR\CortexVRContent\Downloading\Products.
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Downloading\Products"); }
        }

        public string DependenciesDownloadingPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Downloading\Dependencies"); }
        }

        public string ContentPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent"); }
        }

        public string GamesPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Games"); }
        }

        public string ApplicationsPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Applications"); }
        }

        public string VideosPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Videos"); }
        }

        public string PhotosPath
        {
            get { return Path.Combine(this.Model.Path, @"CortexVRContent\Photos"); }
        }

        #region ProductCount

        public const string ProductCountPropertyName = "ProductCount";

        private int _productCount = 0;
        public int ProductCount
        {
            get
            {
                return _productCount;
            }

            set
            {
                // An equal value returns early, so listeners are never told about non-changes. The
                // setters below follow the same rule.
                if (_productCount == value)
                {
                    return;
                }

                _productCount = value;
                NotifyPropertyChanged(ProductCountPropertyName);
            }
        }

        #endregion

        #region UsedBytes

        public const string UsedBytesPropertyName = "UsedBytes";

        private long _usedBytes = 0;
        public long UsedBytes
        {
            get
            {
                return _usedBytes;
            }

            set
            {
                if (_usedBytes == value)
                {
                    return;
                }

                _usedBytes = value;
                NotifyPropertyChanged(UsedBytesPropertyName);
            }
        }

        #endregion

        #region AvailableBytes

        public const string AvailableBytesPropertyName = "AvailableBytes";

        private long _availableBytes = 0;
        public long AvailableBytes
        {
            get
            {
                return _availableBytes;
            }

            set
            {
                if (_availableBytes == value)
                {
                    return;
                }

                _availableBytes = value;
                NotifyPropertyChanged(AvailableBytesPropertyName);
            }
        }

        #endregion

        #region SpaceStatus

        public const string SpaceStatusPropertyName = "SpaceStatus";

        /// <summary>
        /// Holds the enum's default value until it is first set.
        /// </summary>
        private VRLibrarySpaceStatuses _spaceStatus;
        public VRLibrarySpaceStatuses SpaceStatus
        {
            get
            {
                return _spaceStatus;
            }

            set
            {
                if (_spaceStatus == value)
                {
                    return;
                }

                _spaceStatus = value;
                NotifyPropertyChanged(SpaceStatusPropertyName);
            }
        }

        #endregion

        public bool IsRootDirectoryExist
        {
            get { return Directory.Exists(this.Model.Path); }
        }

        public VRLibraryWrapper(VRLibrary library)
            : base(library)
        {
        }

        /// <summary>
        /// Can be called repeatedly: existing folders are left alone, and the database is created
        /// only when missing, so existing content is kept.
        /// </summary>
        public void CreateDirectory()
        {
            // Directory.CreateDirectory also builds every missing parent, so this first call
            // creates the root and CortexVRContent before the database file is written into the
            // root.
            CreateDirectoryBase(ProductDownloadingPath);
            CreateDirectoryBase(DependenciesDownloadingPath);
            CreateDirectoryBase(GamesPath);
            CreateDirectoryBase(ApplicationsPath);
            CreateDirectoryBase(VideosPath);
            CreateDirectoryBase(PhotosPath);

            if (!File.Exists(ContentDBPath))
            {
                VRProduct.CreateEmptyDBFile(ContentDBPath);
            }
        }

        /// <summary>
        /// Removes the root and everything under it, including the database and any files outside
        /// CortexVRContent.
        /// </summary>
        public void DeleteDirectory()
        {
            if (Directory.Exists(this.Model.Path))
            {
                Directory.Delete(this.Model.Path, true);
            }
        }

        /// <summary>
        /// The Applications category wins whenever it is present. Any other list, including a null
        /// one, maps to Games, so Videos and Photos are never returned here.
        /// </summary>
        public string GetProductContentFolderName(Product product)
        {
            string contentFolderName = string.Empty;
            List<ProductCategories> categoriesList = product.Categories ?? new List<ProductCategories>();
            if (categoriesList.Contains(ProductCategories.Applications))
            {
                return ContentFolderName_Applications;
            }
            else
            {
                return ContentFolderName_Games;
            }
        }

        /// <summary>
        /// Only directory existence is tested. For example, if CortexVRContent\Games\My Game
        /// exists, the method tries My Game_1, then My Game_2, and so on, and returns the first
        /// free name. It throws once 9999 suffixes are taken.
        /// </summary>
        public string GetNewProductRootName(Product product)
        {
            string contentFolderName = GetProductContentFolderName(product);
            string contentPath = Path.Combine(this.ContentPath, contentFolderName);
            // Characters not allowed in file names are stripped. If nothing is left after
            // trimming, the product ID becomes the name.
            string normalName = VRModelHelper.RemoveInvalidFileNameChar(product.Name).Trim();
            if (string.IsNullOrEmpty(normalName))
            {
                normalName = product.ID.ToString();
            }

            if (!Directory.Exists(Path.Combine(contentPath, normalName)))
            {
                return normalName;
            }

            const int MaxRootNameRetryCount = 9999;
            for (int i = 1; i <= MaxRootNameRetryCount; ++i)
            {
                string appendRootName = string.Format("{0}_{1}", normalName, i);
                if (!Directory.Exists(Path.Combine(contentPath, appendRootName)))
                {
                    return appendRootName;
                }
            }

            throw new Exception(string.Format("Too many folder name {0} in {1}", normalName, contentPath));
        }

        /// <summary>
        /// Skips paths that already exist.
        /// </summary>
        private void CreateDirectoryBase(string path)
        {
            if (Directory.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(path);
        }
    }
}
