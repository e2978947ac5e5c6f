/*
 * Keeps an in-memory catalogue of VR products installed across one or more library folders, each
 * with its own content database, and drives install, update, cancel, stop and uninstall of those
 * products. Install, InstallContinue and Update mark a product wrapper as waiting and call
 * ProcessProductRequest, which handles waiting wrappers one at a time. For each one it downloads
 * the package and its dependencies into resumable .tmp files, racing a cancellation event, then
 * runs the dependency installers and either extracts a zip or runs a silent installer, saving the
 * result to the library's content database. LocalInitAsync loads users, libraries and products
 * from disk. RemoteInitAsync fetches regions, exchange rates and device lists, and then resumes
 * pending installations and updates; the chosen region also decides the server host that GetClient
 * builds. Status changes reach listeners as Messenger messages sent from thread-pool tasks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services.Properties;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Storage;
using Ixtelin.VR;
using Ixtelin.WPF.Library.MVVM.Messaging;
using DeviceType = Ixtelin.VR.DeviceType;

namespace Ixtelin.Evnelia.Services.VR
{
    public class VRService
    {
        #region Properties

        /// <summary>
        /// Set to { 1, 2 } by the static constructor and passed unchanged to GetDevicesAsync when
        /// InitAllDevices loads the full device list.
        /// </summary>
        public static int[] SupportedDeviceTypes;

        #region Instance

        /// <summary>
        /// Re-entry guard for ProcessProductRequest, so that only one processing loop runs at a
        /// time. Calls made while the loop is busy return at once, and the running loop picks up
        /// their wrappers on its next GetWaitForProcess call.
        /// </summary>
        private bool _isProcessingProductRequest;
        /// <summary>
        /// The wrapper that the processing loop is installing or updating right now, or null.
        /// Cancel and Stop compare against it to decide whether to undo the wrapper's state
        /// themselves or leave that to the catch block of the running Install or Update.
        /// </summary>
        private VRProductWrapper _currentProcessingProduct;
        private VRProductWrapperList _products = new VRProductWrapperList();
        private VRUserWrapperList _users = new VRUserWrapperList();

        /// <summary>
        /// Returns the live list itself. Unlike DeviceTypes, this getter makes no copy and takes no
        /// lock.
        /// </summary>
        public IEnumerable<VRProductWrapper> Products { get { return _products; } }

        /// <summary>
        /// Runs from LocalInitAsync on a thread-pool thread. It reads every user and library
        /// record, then loads each library's products from that library's own content database and
        /// attaches them to the library's wrapper. Afterwards it makes sure the main library
        /// exists, both as a record and as a folder.
        /// </summary>
        public void InitInstallation()
        {
            List<VRLibrary> libraries = VRLibrary.GetAll();
            foreach (VRUser item in VRUser.GetAll())
            {
                _users.Add(item);
            }
            // Items are added in bulk while list messages are suppressed. Both flags are cleared
            // only at the very end of the method.
            _libraries.MessageSuppressed = true;
            _products.MessageSuppressed = true;
            foreach (VRLibrary library in libraries)
            {
                VRLibraryWrapper libraryWrapper = _libraries.Add(library);
                var vrProducts = VRProduct.GetAll2(libraryWrapper.ContentDBPath);
                // Seeds the per-library count from the database. Install, UninstallAsync, Cancel
                // and CheckBadContent adjust it afterwards, and DeleteLibrary refuses to run while
                // it is above zero.
                libraryWrapper.ProductCount = vrProducts.Count;
                foreach (VRProduct product in vrProducts)
                {
                    VRProductWrapper wrapper = _products.Add(product);
                    // Every product read from disk starts with the wrapper status Normal, whatever
                    // its stored model status is. Installed and half-installed entries are told
                    // apart later through IsInstalled.
                    wrapper.Status = VRProductWrapperStatuses.Normal;
                    wrapper.Library = libraryWrapper;
                }
            }
            // The main library is the one whose path equals ConstantResource.VRDirectory, ignoring
            // case. When none is found, one is created with a fresh ID, saved, and added after the
            // loop, so it starts with no products.
            VRLibraryWrapper vrLibraryWrapper = _libraries.FirstOrDefault(p => IsMainLibrary(p));
            if (vrLibraryWrapper == null)
            {
                VRLibrary vrLibrary = new VRLibrary();
                vrLibrary.ID = _libraries.GetNewID();
                vrLibrary.Path = ConstantResource.VRDirectory;
                vrLibraryWrapper = new VRLibraryWrapper(vrLibrary);
                vrLibraryWrapper.Model.Save();
                _libraries.Add(vrLibraryWrapper);
            }
            vrLibraryWrapper.CreateDirectory();
            _products.MessageSuppressed = false;
            _libraries.MessageSuppressed = false;
        }

        /// <summary>
        /// Returns the cached user for the given ID. Otherwise it creates a user and adds it to the
        /// list without saving it; Install saves it right after adding a product ID.
        /// </summary>
        public VRUserWrapper GetOrCreateUser(string ixtelinID)
        {
            var userWrapper = _users.Get(ixtelinID);
            if (userWrapper == null)
            {
                userWrapper = new VRUserWrapper(new VRUser { IxtelinID = ixtelinID });
                _users.Add(userWrapper);
            }
            return userWrapper;
        }

        public VRProductWrapper GetProduct(int id)
        {
            return _products.Get(id);
        }

        public VRProductWrapper GetProductByLauncher(string launcherPath)
        {
            return _products.GetByLauncherPath(launcherPath);
        }

        public void OpenProduct(int id)
        {
            // An installed product that is busy (CanExecute false) is refused with BussyException.
            // The launch itself is left to whoever receives the open-product message.
            var wrapper = _products.Get(id);
            if (!wrapper.IsInstalled)
            {
                throw new InvalidOperationException(string.Format("product not installed"));
            }
            if (!wrapper.CanExecute)
            {
                throw new BussyException();
            }
            SendOpenProductMessage(wrapper);
        }

        /// <summary>
        /// 安装之前先准备一个Wrapper在列表中，避免多次安装和数据更新时显示无下载项
        /// </summary>
        /// <param name="id"></param>
        public void Install(int id, int libraryID, Product product)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            // Any existing wrapper for this ID, whether installed, queued or half-installed,
            // blocks a fresh install. Resuming an existing entry goes through InstallContinue
            // instead.
            var wrapper = _products.Get(id);
            if (wrapper != null)
            {
                throw new InstallConflictException();
            }
            // The product ID is recorded against the current user and saved before any file or
            // database work for the product.
            VRUserWrapper userWrapper = GetOrCreateUser(_userID);
            userWrapper.AddProduct(id);
            userWrapper.Model.Save();
            VRLibraryWrapper libraryWrapper = _libraries.Get(libraryID);
            //创建时进行格式化
            VRProduct vrProduct = new VRProduct(product)
            {
                LibraryID = libraryID,
                RootName = libraryWrapper.GetNewProductRootName(product),
                LibraryContentFolderName = libraryWrapper.GetProductContentFolderName(product),
                Status = VRProductStatuses.Installing
            };
            // The record is written to the library's content database with status Installing
            // before anything is downloaded. A restart therefore reloads it through
            // InitInstallation as an incomplete entry. Only a successful Install(cw) replaces that
            // status with Installed.
            vrProduct.Save2(libraryWrapper.ContentDBPath);
            wrapper = new VRProductWrapper(vrProduct);
            wrapper.Library = libraryWrapper;
            wrapper.Library.ProductCount++;
            // PrepareInstallation, the Install request, the waiting status and a fresh
            // cancellation source must all be in place before the wrapper joins the list.
            // ProcessProductRequest selects wrappers from the list and then reads these values.
            wrapper.PrepareInstallation(product);
            wrapper.Request = VRProductWrapperRequests.Install;
            wrapper.Status = VRProductWrapperStatuses.InstallWating;
            wrapper.ResetCancellationSource();
            _products.Add(wrapper);
            // DownloadProductCover is async void, so the cover download runs alongside the install
            // queue without being awaited.
            DownloadProductCover(wrapper);
            ProcessProductRequest();
        }

        /// <summary>
        /// Resumes an entry that exists but is not installed, such as one reloaded after a restart
        /// or one that failed or was stopped. A product object is needed only when the wrapper has
        /// not been prepared yet; preparing is done before the installed and busy checks.
        /// </summary>
        public void InstallContinue(int id, Product product)
        {
            var wrapper = _products.Get(id);
            if (wrapper == null)
            {
                throw new CanNotFoundProductException();
            }
            if (!wrapper.IsInstallationPrepared)
            {
                if (product == null)
                {
                    throw new ArgumentNullException("product");
                }
                wrapper.PrepareInstallation(product);
            }
            if (wrapper.IsInstalled)
            {
                throw new ProductAlreadyInstalledException();
            }
            // A wrapper that is already queued or running is refused rather than queued a second
            // time.
            if (wrapper.IsInstallWaiting || wrapper.IsInstalling)
            {
                throw new BussyException();
            }
            wrapper.Request = VRProductWrapperRequests.Install;
            wrapper.Status = VRProductWrapperStatuses.InstallWating;
            wrapper.ResetCancellationSource();
            DownloadProductCover(wrapper);
            ProcessProductRequest();
        }

        /// <summary>
        /// Starts or resumes an update of an installed, non-busy product. PrepareUpdating builds
        /// the NewVersionProduct that the download and install steps work from.
        /// </summary>
        public void Update(int id, Product product)
        {
            var wrapper = _products.Get(id);
            if (wrapper == null)
            {
                throw new CanNotFoundProductException();
            }
            if (!wrapper.IsInstalled)
            {
                throw new ProductNotInstalledException();
            }
            if (wrapper.IsUpdateWaiting || wrapper.IsUpdating)
            {
                throw new BussyException();
            }
            if (!wrapper.IsUpdatingPrepared)
            {
                if (product == null)
                {
                    throw new ArgumentNullException("product");
                }
                wrapper.PrepareUpdating(product);
            }
            // The persisted IsNeedUpdating flag lets CheckUpdating(wrapper) restart this update
            // after a restart, once the server still reports a newer version.
            wrapper.Model.IsNeedUpdating = true;
            wrapper.Model.Save2(wrapper.Library.ContentDBPath);
            wrapper.Request = VRProductWrapperRequests.Update;
            wrapper.Status = VRProductWrapperStatuses.UpdateWating;
            wrapper.ResetCancellationSource();
            ProcessProductRequest();
        }

        /// <summary>
        /// Requires an installed, idle product. The database record, the library count and the list
        /// entry are all removed before any file is touched. The files are then deleted on a
        /// thread-pool thread, and a failure there is only logged, so the product vanishes from the
        /// catalogue even if files remain.
        /// </summary>
        public async Task UninstallAsync(int id)
        {
            var wrapper = _products.Get(id);
            if (wrapper == null)
            {
                throw new CanNotFoundProductException();
            }
            if (!wrapper.IsInstalled)
            {
                throw new ProductNotInstalledException();
            }
            if (!wrapper.IsIdle)
            {
                throw new BussyException();
            }

            wrapper.Model.Delete2(wrapper.Library.ContentDBPath);
            wrapper.Library.ProductCount--;
            _products.Remove(wrapper);
            try
            {
                await UninstallProductAsync(wrapper);
                // Setting SpaceStatus back to None and then calling CaculateLibrariesSpace queues
                // this library for a fresh size computation. RecaculateLibrariesSpace uses the
                // same reset-then-calculate pattern.
                wrapper.Library.SpaceStatus = VRLibrarySpaceStatuses.None;
                CaculateLibrariesSpace();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VRService] [Uninstall] failed: [GameID:{0}], {1}", id, ex), color: ConsoleColor.Red, writable: true);
            }
        }

        public void Cancel(int id)
        {
            var wrapper = _products.Get(id);
            if (wrapper == null)
            {
                throw new CanNotFoundProductException();
            }
            Cancel(wrapper);
        }

        /// <summary>
        /// Cancels whatever the processing loop is working on. It does nothing when the loop is
        /// idle.
        /// </summary>
        public void Cancel()
        {
            var wrapper = _currentProcessingProduct;
            if (wrapper == null)
            {
                return;
            }
            Cancel(wrapper);
        }

        /// <summary>
        /// Cancel is recorded as the request before the wrapper is signalled. The running Install
        /// or Update then finds Request == Cancel in its catch block and undoes its own work. For a
        /// wrapper that is not the current one, the undo happens here instead. An installed product
        /// drops its pending update and the new version's packages. A not-installed product loses
        /// its record, its list entry and all its files. Errors while deleting files are ignored.
        /// </summary>
        public void Cancel(VRProductWrapper wrapper)
        {
            if (wrapper == null)
            {
                throw new ArgumentNullException("wrapper");
            }
            wrapper.Request = VRProductWrapperRequests.Cancel;
            wrapper.Cancel();
            if (wrapper != _currentProcessingProduct)
            {
                if (wrapper.IsInstalled)
                {
                    wrapper.Status = VRProductWrapperStatuses.Normal;
                    // Clearing IsNeedUpdating in the database stops CheckUpdating from restarting
                    // this update automatically later.
                    wrapper.Model.IsNeedUpdating = false;
                    wrapper.Model.Save2(wrapper.Library.ContentDBPath);
                    var newWrapper = wrapper.NewVersionProduct;
                    if (newWrapper != null)
                    {
                        try
                        {
                            newWrapper.DeletePackageTmp();
                            newWrapper.DeletePackage();
                            wrapper.DeleteDependenciesPackageTmp();
                            wrapper.DeleteDependenciesPackage();
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    wrapper.Model.Delete2(wrapper.Library.ContentDBPath);
                    wrapper.Library.ProductCount--;
                    _products.Remove(wrapper);
                    try
                    {
                        wrapper.DeletePackageTmp();
                        wrapper.DeletePackage();
                        wrapper.DeleteDirectory();
                        wrapper.DeleteDependenciesPackageTmp();
                        wrapper.DeleteDependenciesPackage();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Stop(int id)
        {
            var wrapper = _products.Get(id);
            if (wrapper == null)
            {
                throw new CanNotFoundProductException();
            }
            Stop(wrapper);
        }

        public void Stop()
        {
            var wrapper = _currentProcessingProduct;
            if (wrapper == null)
            {
                return;
            }
            Stop(wrapper);
        }

        /// <summary>
        /// Like Cancel, but downloaded and partial files are kept. A later InstallContinue or
        /// Update can reuse a .tmp file that is not larger than the expected size. The current
        /// wrapper gets its Stoped status from the catch block of Install or Update.
        /// </summary>
        public void Stop(VRProductWrapper wrapper)
        {
            if (wrapper == null)
            {
                throw new ArgumentNullException("wrapper");
            }
            wrapper.Request = VRProductWrapperRequests.Stop;
            wrapper.Cancel();
            if (wrapper != _currentProcessingProduct)
            {
                if (wrapper.IsInstalling)
                {
                    wrapper.Status = VRProductWrapperStatuses.InstallStoped;
                }
                else if (wrapper.IsUpdating)
                {
                    wrapper.Status = VRProductWrapperStatuses.UpdateStoped;
                }
            }
        }

        /// <summary>
        /// 安装时，如果连接失败，或者因为其他原因经常异常，都造成无法安装，需要手动点继续，目前先通过自动检查来解决，20150302
        /// </summary>
        /// <returns></returns>
        private bool _isCheckingInstallationContinue = false;

        /// <summary>
        /// Runs at most one pass at a time, with a single client shared by the whole pass. For each
        /// product that is not installed, not queued, not installing and not being checked, it
        /// fetches fresh product data and calls InstallContinue. A failure marks that product
        /// InstallFailed and is logged, and the pass moves on to the next product.
        /// </summary>
        public async Task CheckInstallationContinue()
        {
            if (_isCheckingInstallationContinue)
            {
                return;
            }
            _isCheckingInstallationContinue = true;

            try
            {
                using (IVRClient client = GetClient())
                {
                    foreach (var p in _products)
                    {
                        if (!p.IsChecking && !p.IsInstalled && !p.IsInstallWaiting && !p.IsInstalling)
                        {
                            try
                            {
                                // IsChecking keeps this loop and CheckUpdating(wrapper) off the
                                // same product while the awaited server call is in flight.
                                p.IsChecking = true;
                                var wp = await client.GetProductAsync(p.Model.ID);
                                InstallContinue(p.Model.ID, wp);
                            }
                            catch (Exception ex)
                            {
                                p.Status = VRProductWrapperStatuses.InstallFailed;
                                UtilityHelper.PrintLog(string.Format("[VRService] [CheckInstallationContinue] install failed: [GameID:{0}], {1}", p.Model.ID, ex), color: ConsoleColor.Red, writable: true);
                            }
                            finally
                            {
                                p.IsChecking = false;
                            }
                        }
                    }
                }
            }
            finally
            {
                _isCheckingInstallationContinue = false;
            }
        }

        /// <summary>
        /// async void, so callers do not wait for it. Each iteration stores GetWaitForProcess's
        /// result in both the loop variable and _currentProcessingProduct, so when the queue is
        /// empty the loop ends with _currentProcessingProduct set to null. Install(cw) and
        /// Update(cw) catch their own exceptions, so one failed product does not stop the loop.
        /// </summary>
        private async void ProcessProductRequest()
        {
            if (_isProcessingProductRequest)
            {
                return;
            }
            _isProcessingProductRequest = true;

            try
            {
                for (var wrapper = _currentProcessingProduct = _products.GetWaitForProcess(); wrapper != null; wrapper = _currentProcessingProduct = _products.GetWaitForProcess())
                {
                    if (wrapper.IsInstallWaiting)
                    {
                        await Install(wrapper);
                    }
                    else if (wrapper.IsUpdateWaiting)
                    {
                        await Update(wrapper);
                    }
                }
            }
            finally
            {
                _isProcessingProductRequest = false;
            }
        }

        private bool _isCheckingUpdating = false;

        /// <summary>
        /// Checks every installed, idle product that is not already being checked, one after
        /// another. An error for one product is logged and does not stop the others.
        /// </summary>
        public async Task CheckUpdating()
        {
            if (_isCheckingUpdating)
            {
                return;
            }
            _isCheckingUpdating = true;

            try
            {
                foreach (var p in _products)
                {
                    if (!p.IsChecking && p.IsInstalled && p.IsIdle)
                    {
                        try
                        {
                            await CheckUpdating(p);
                        }
                        catch (Exception ex)
                        {
                            UtilityHelper.PrintLog(string.Format("[VRService] [CheckUpdating] failed: [GameID:{0}], {1}", p.Model.ID, ex), color: ConsoleColor.Red, writable: true);
                        }
                    }
                }
            }
            finally
            {
                _isCheckingUpdating = false;
            }
        }

        /// <summary>
        /// Compares the server's package version string, parsed with Version.Parse, against the
        /// local package version. For example, "1.2.0" against a local 1.1.5 prepares the update
        /// and sets CanUpdate, while equal versions leave CanUpdate untouched. The cover URL is
        /// refreshed on every check. DownloadProductCover returns early when the cover file is
        /// already present.
        /// </summary>
        public async Task CheckUpdating(VRProductWrapper wrapper)
        {
            if (wrapper.IsChecking)
            {
                return;
            }
            if (!wrapper.IsInstalled)
            {
                throw new ProductNotInstalledException();
            }
            if (!wrapper.IsIdle)
            {
                throw new BussyException();
            }
            try
            {
                wrapper.IsChecking = true;
                using (IVRClient client = GetClient())
                {
                    var w = await client.GetProductAsync(wrapper.Model.ID);
                    if (Version.Parse(w.Package.Version) > wrapper.Model.Package.Version)
                    {
                        wrapper.PrepareUpdating(w);
                        wrapper.CanUpdate = true;
                        if (wrapper.Model.IsNeedUpdating)
                        {
                            // Update runs while IsChecking is still true; it does not read that
                            // flag, and the finally block clears it afterwards.
                            Update(w.ID, w);//继续之前没有下载完的
                        }
                    }
                    wrapper.CoverUrl = w.Cover.Big;
                }
                DownloadProductCover(wrapper);
            }
            finally
            {
                wrapper.IsChecking = false;
            }
        }

        #endregion

        #region Installation

        /// <summary>
        /// Runs once during LocalInitAsync, after InitInstallation. First it drops every library
        /// whose root folder is missing, together with the product records and list entries in that
        /// library. Then it drops installed products whose files are gone. Products that are not
        /// yet installed are kept, so their installation can still be resumed.
        /// </summary>
        private void CheckBadContent()
        {
            foreach (var library in _libraries)
            {
                if (!library.IsRootDirectoryExist)//库文件夹不存在说明是坏的库
                {
                    library.Model.Delete();
                    _libraries.Remove(library);
                    var vrProducts = _products.GetByLibraryID(library.Model.ID);
                    foreach (var vrProduct in vrProducts)
                    {
                        vrProduct.Model.Delete2(library.ContentDBPath);
                        _products.Remove(vrProduct);
                    }
                }
            }
            foreach (var vrProduct in _products)
            {
                if (vrProduct.IsInstalled && !vrProduct.IsFileExist)//库文件夹下产品不存在说明产品没有安装或者已经被删除
                {
                    vrProduct.Model.Delete2(vrProduct.Library.ContentDBPath);
                    vrProduct.Library.ProductCount--;
                    _products.Remove(vrProduct);
                }
            }
        }

        #endregion

        #region Get/Update

        /// <summary>
        /// Update pipeline for a queued wrapper. It downloads and installs the NewVersionProduct
        /// and then adopts its model. On failure, the recorded Request decides the outcome: Stop
        /// leaves UpdateStoped, Cancel reverts to Normal and deletes the new packages, and anything
        /// else leaves UpdateFailed.
        /// </summary>
        private async Task Update(VRProductWrapper cw)
        {
            var newWrapper = cw.NewVersionProduct;
            try
            {
                cw.Status = VRProductWrapperStatuses.UpdatePreparing;
                cw.Library.CreateDirectory();
                await DownloadProduct(cw);
                cw.Status = VRProductWrapperStatuses.Updating;
                await InstallProductAsync(cw);
                //新数据写入本地数据库和模型对象中
                cw.Model = newWrapper.Model;
                cw.Model.Save2(cw.Library.ContentDBPath);
                cw.NewVersionProduct = null;
                cw.Status = VRProductWrapperStatuses.Normal;
                cw.Library.SpaceStatus = VRLibrarySpaceStatuses.None;
                cw.CanUpdate = false;
                CaculateLibrariesSpace();
                try
                {
                    // Packages are deleted only after the new model has been saved. A deletion
                    // failure is ignored because the update is already recorded.
                    cw.DeletePackage();
                    cw.DeleteDependenciesPackage();
                }
                catch
                {
                }
                SendProductUdpatedMessage(cw);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VRService] [Update] failed: [GameID:{0}], {1}", cw.Model.ID, ex), color: ConsoleColor.Red, writable: true);
                if (cw.Request == VRProductWrapperRequests.Stop)
                {
                    cw.Status = VRProductWrapperStatuses.UpdateStoped;
                }
                else if (cw.Request == VRProductWrapperRequests.Cancel)
                {
                    cw.Status = VRProductWrapperStatuses.Normal;
                    cw.Model.IsNeedUpdating = false;
                    cw.Model.Save2(cw.Library.ContentDBPath);
                    try
                    {
                        newWrapper.DeletePackageTmp();
                        newWrapper.DeletePackage();
                        cw.DeleteDependenciesPackageTmp();
                        cw.DeleteDependenciesPackage();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    cw.Status = VRProductWrapperStatuses.UpdateFailed;
                }
            }
            finally
            {
                // The cancellation source is disposed on every path. Update and InstallContinue
                // call ResetCancellationSource before queueing the wrapper again.
                cw.DisposeCancellationSource();
            }
        }

        /// <summary>
        /// Install pipeline for a queued wrapper: prepare the library folder, download, install,
        /// then save Installed to the content database. On failure, a Stop request leaves
        /// InstallStoped. A Cancel request removes the record, the list entry and all files. Any
        /// other failure leaves InstallFailed with the partial files kept for InstallContinue.
        /// </summary>
        private async Task Install(VRProductWrapper cw)//这个只需要提供cw, 不需要提供product
        {
            try
            {
                cw.Status = VRProductWrapperStatuses.InstallPreparing;
                cw.Library.CreateDirectory();
                await DownloadProduct(cw);
                cw.Status = VRProductWrapperStatuses.Installing;
                await InstallProductAsync(cw);
                // The persisted Installed status is what separates a finished install from the
                // Installing record written by the public Install method.
                cw.Model.Status = VRProductStatuses.Installed;
                cw.Model.Save2(cw.Library.ContentDBPath);
                cw.Status = VRProductWrapperStatuses.Normal;
                cw.Library.SpaceStatus = VRLibrarySpaceStatuses.None;
                SendProductInstalledMessage(cw);
                CaculateLibrariesSpace();
                try
                {
                    cw.DeletePackage();
                    cw.DeleteDependenciesPackage();
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VRService] [Install] failed: [GameID:{0}]\r\n{1}", cw.Model.ID, ex), color: ConsoleColor.Red, writable: true);
                if (cw.Request == VRProductWrapperRequests.Stop)
                {
                    cw.Status = VRProductWrapperStatuses.InstallStoped;
                }
                else if (cw.Request == VRProductWrapperRequests.Cancel)
                {
                    cw.Model.Delete2(cw.Library.ContentDBPath);
                    cw.Library.ProductCount--;
                    _products.Remove(cw);
                    try
                    {
                        cw.DeletePackageTmp();
                        cw.DeletePackage();
                        cw.DeleteDirectory();
                        cw.DeleteDependenciesPackageTmp();
                        cw.DeleteDependenciesPackage();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    cw.Status = VRProductWrapperStatuses.InstallFailed;
                }
            }
            finally
            {
                cw.DisposeCancellationSource();
            }
        }

        /// <summary>
        /// InstallProduct blocks on external processes and file extraction, so it runs on a
        /// thread-pool thread.
        /// </summary>
        private Task InstallProductAsync(VRProductWrapper wrapper)
        {
            return Task.Run(() => { InstallProduct(wrapper); });
        }

        /// <summary>
        /// realCw is the new-version wrapper during an update and cw itself otherwise; the progress
        /// counters always live on cw. With 2 dependencies, TotalInstallItemCount is 3: the index
        /// reaches 1 and 2 for the dependencies and 3 for the product. InstallDependency only logs
        /// its failures, so the product step runs anyway.
        /// </summary>
        private void InstallProduct(VRProductWrapper cw)
        {
            var realCw = cw.NewVersionProduct != null ? cw.NewVersionProduct : cw;
            var dependencies = cw.RequiredDependencies;
            int totalInstallItemCount = 1;
            if (dependencies != null)
            {
                totalInstallItemCount += dependencies.Count;
            }
            cw.TotalInstallItemCount = totalInstallItemCount;
            cw.CurrentInstallItemIndex = 0;
            cw.CurrentInstallItemName = string.Empty;
            if (dependencies != null)
            {
                foreach (VRDependencyWrapper dependency in dependencies)
                {
                    cw.CurrentInstallItemIndex++;
                    cw.CurrentInstallItemName = dependency.Dependency.Name;
                    InstallDependency(dependency);
                }
            }
            cw.CurrentInstallItemIndex++;
            // The progress name comes from cw.Model, which during an update is still the installed
            // version's model.
            cw.CurrentInstallItemName = cw.Model.Name;
            realCw.CreateDirectory();
            // Any format other than Zip is treated as an installer executable.
            if (realCw.Model.Package.Format == ProductPackageFormats.Zip)
            {
                InstallZip(realCw);
            }
            else
            {
                InstallCustomExe(realCw);
            }
        }

        private Task UninstallProductAsync(VRProductWrapper wrapper)
        {
            return Task.Run(() => { UninstallProduct(wrapper); });
        }

        /// <summary>
        /// A zip package is removed by deleting its root folder. Any other package is removed by
        /// running its uninstaller. The product folder is then deleted, and errors from that step
        /// are ignored.
        /// </summary>
        private void UninstallProduct(VRProductWrapper cw)
        {
            if (cw.Model.Package.Format == ProductPackageFormats.Zip)
            {
                UninstallZip(cw);
            }
            else
            {
                UninstallCustomExe(cw);
            }
            try
            {
                cw.DeleteDirectory();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the downloaded package with the silent flag followed by the install-path argument.
        /// For example, the values "-s" and "-dir {0}" with content path D:\VR\Game give the
        /// arguments "-s -dir D:\VR\Game". The exit code is not read; success is judged only by
        /// whether the launcher file exists afterwards.
        /// </summary>
        private void InstallCustomExe(VRProductWrapper cw)
        {
            VRPackage package = cw.Model.Package;
            Process process = Process.Start(cw.PackagePath, string.Format("{0} {1}", package.SilentInstallParameter, string.Format(package.InstallPathParameterFormat, cw.ContentPath)));
            process.WaitForExit();
            if (!File.Exists(cw.LauncherPath))
            {
                throw new CanNotFoundLauncherException();
            }
        }

        /// <summary>
        /// A dependency counts as installed when IsRegistryExist finds its entry after the
        /// installer exits. Every failure, including a missing entry, is logged and swallowed here.
        /// </summary>
        private void InstallDependency(VRDependencyWrapper dp)
        {
            try
            {
                Process process = Process.Start(dp.PackagePath, dp.Dependency.SilentInstallParameter);
                process.WaitForExit();
                if (!dp.IsRegistryExist())
                {
                    throw new Exception(string.Format("Install dependency failed, not found registry"));
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("Install dependency failed, name:{0}.\r\n{1}", dp.Dependency.Name, ex), color: ConsoleColor.Red, writable: true);
            }
        }

        /// <summary>
        /// Waits for the uninstaller to exit and does not read its exit code.
        /// </summary>
        private void UninstallCustomExe(VRProductWrapper cw)
        {
            VRPackage package = cw.Model.Package;
            Process process = Process.Start(cw.UninstallerPath, package.SilentUninstallParameter);
            process.WaitForExit();
        }

        /// <summary>
        /// Extracts every entry of the package into the content folder and then requires the
        /// launcher file to exist. Files that already exist are overwritten through
        /// FileMode.Create.
        /// </summary>
        private void InstallZip(VRProductWrapper cw)
        {
            string zipPath = cw.PackagePath;
            string extractPath = cw.ContentPath;
            // The root is normalised to a full path ending in exactly one separator. Without that
            // trailing separator, a sibling such as D:\Lib\GameX\a.txt would pass a prefix test
            // against D:\Lib\Game.
            string extractRoot = Path.GetFullPath(extractPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (ZipArchive zipArchive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in zipArchive.Entries)
                {
                    string destinationPath = Path.Combine(extractPath, entry.FullName);
                    string fullDestinationPath = Path.GetFullPath(destinationPath);
                    // Entry names such as "..\x.dll" resolve outside the root and are rejected
                    // before anything is written for that entry. The comparison ignores case,
                    // matching Windows paths.
                    if (!fullDestinationPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException(string.Format("Zip entry is outside of the content folder: {0}", entry.FullName));
                    }
                    // Path.Combine keeps the entry's own separators, so a directory entry such as
                    // "data/" produces a path ending in '/'.
                    if (destinationPath.EndsWith("/"))
                    {
                        if (!Directory.Exists(destinationPath))
                        {
                            Directory.CreateDirectory(destinationPath);
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                        using (Stream fileData = entry.Open())
                        {
                            using (FileStream fs = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
                            {
                                fileData.CopyTo(fs);
                            }
                        }
                    }
                }
            }
            Thread.Sleep(1000);
            // A missing launcher raises CanNotFoundLauncherException, which Install(cw) or
            // Update(cw) turns into a failed or stopped status.
            if (!File.Exists(cw.LauncherPath))
            {
                throw new CanNotFoundLauncherException();
            }
        }

        private void UninstallZip(VRProductWrapper cw)
        {
            // Deletes RootPath recursively. If the folder is already gone this throws, and
            // UninstallAsync logs the exception.
            Directory.Delete(cw.RootPath, true);
        }

        /// <summary>
        /// Races the real download against a thread-pool wait on the wrapper's CancellationEvent.
        /// Setting the event afterwards releases that wait when the download finished first. A
        /// cancellation request always ends in TaskCanceledException, even if the download
        /// completed. Otherwise a faulted download is rethrown as its AggregateException.
        /// </summary>
        private async Task DownloadProduct(VRProductWrapper cw)
        {
            ManualResetEvent mev = cw.CancellationEvent;
            Task tk1 = DownloadProductInner(cw);
            Task<bool> tk2 = Task.Run(() =>
            {
                return mev.WaitOne();
            });
            await Task.WhenAny(tk1, tk2);
            mev.Set();
            if (cw.CancellationTokenSource.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }
            if (tk1.Exception != null)
            {
                throw tk1.Exception;
            }
        }

        /// <summary>
        /// Sizes are fetched first so that the Base methods can tell a complete file from a partial
        /// one. The product is download item 1 and dependencies follow from 2. With 2 dependencies,
        /// TotalDownloadItemCount is 3 and the dependencies get indexes 2 and 3.
        /// </summary>
        private async Task DownloadProductInner(VRProductWrapper cw)
        {
            await GetTotalSize(cw);
            cw.UpdateDownloadState();
            if (cw.Status == VRProductWrapperStatuses.InstallPreparing)
            {
                cw.Status = VRProductWrapperStatuses.InstallDownloading;
            }
            else if (cw.Status == VRProductWrapperStatuses.UpdatePreparing)
            {
                cw.Status = VRProductWrapperStatuses.UpdateDownloading;
            }

            cw.TotalDownloadItemCount = 1;
            if (cw.RequiredDependencies != null)
            {
                cw.TotalDownloadItemCount += cw.RequiredDependencies.Count;
            }
            cw.CurrentDownloadItemIndex = 1;
            cw.CurrentDownloadItemName = cw.Model.Name;
            Task tk1 = DownloadProductBase(cw);
            await tk1;
            if (cw.RequiredDependencies != null)
            {
                int currentDownloadingItemIndex = 2;
                foreach (VRDependencyWrapper dp in cw.RequiredDependencies)
                {
                    cw.CurrentDownloadItemIndex = currentDownloadingItemIndex;
                    cw.CurrentDownloadItemName = dp.Dependency.Name;
                    await DownloadDependencyBase(dp);
                    currentDownloadingItemIndex++;
                }
            }
        }

        /// <summary>
        /// During an update the size comes from the new version's URL. One HttpClient serves all
        /// the size requests, and each request uses the wrapper's cancellation token.
        /// </summary>
        private async Task GetTotalSize(VRProductWrapper cw)
        {
            string url = null;
            if (cw.NewVersionProduct != null)
            {
                url = cw.NewVersionProduct.DownloadUrl;
            }
            else
            {
                url = cw.DownloadUrl;
            }
            CancellationToken ct = cw.CancellationTokenSource.Token;
            using (HttpClient hc = new HttpClient())
            {
                cw.ProductTotalBytes = await hc.GetTotalBytesAsync(url, ct);
                if (cw.RequiredDependencies != null)
                {
                    foreach (VRDependencyWrapper dp in cw.RequiredDependencies)
                    {
                        dp.TotalBytes = await hc.GetTotalBytesAsync(dp.Dependency.DownloadUrl, ct);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses whatever is already on disk. Suppose the expected size is 1,000 bytes. A final
        /// package of 1,000 bytes skips the network entirely. A .tmp of exactly 1,000 bytes is only
        /// renamed. A .tmp of 1,200 bytes is deleted and downloaded again. A shorter or missing
        /// .tmp goes through DownloadAsync. The downloaded count is set to the total at the end, so
        /// progress reads complete even when nothing was fetched.
        /// </summary>
        private async Task DownloadProductBase(VRProductWrapper cw)
        {
            CancellationToken ct = cw.CancellationTokenSource.Token;
            string url = null;
            string packagePath;
            string packageTmpPath;
            if (cw.NewVersionProduct != null)
            {
                url = cw.NewVersionProduct.DownloadUrl;
                packagePath = cw.NewVersionProduct.PackagePath;
                packageTmpPath = cw.NewVersionProduct.PackageTmpPath;
            }
            else
            {
                url = cw.DownloadUrl;
                packagePath = cw.PackagePath;
                packageTmpPath = cw.PackageTmpPath;
            }
            FileInfo fiDest = new FileInfo(packagePath);
            if (!fiDest.Exists || fiDest.Length != cw.ProductTotalBytes)
            {
                FileInfo fiTmp = new FileInfo(packageTmpPath);
                if (!fiTmp.Exists || fiTmp.Length != cw.ProductTotalBytes)
                {
                    if (fiTmp.Exists && fiTmp.Length > cw.ProductTotalBytes)
                    {
                        fiTmp.Delete();
                    }
                    using (HttpClient hc = new HttpClient())
                    {
                        await hc.DownloadAsync(url, packageTmpPath, ct, true, (downloaded, speed) =>
                        {
                            cw.ProductDownloadedBytes = downloaded;
                            cw.DownloadSpeed = speed;
                            cw.UpdateDownloadState();
                        });
                    }
                }
                // The .tmp file replaces any final package of the wrong size, so the final path
                // only ever holds a file that has been fully written.
                if (File.Exists(packagePath))
                {
                    File.Delete(packagePath);
                }
                File.Move(packageTmpPath, packagePath);
            }
            cw.ProductDownloadedBytes = cw.ProductTotalBytes;
            cw.UpdateDownloadState();
        }

        /// <summary>
        /// Same reuse rules as DownloadProductBase, applied to one dependency. Cancellation comes
        /// from the parent's token, and speed and progress are reported on the parent wrapper.
        /// </summary>
        private async Task DownloadDependencyBase(VRDependencyWrapper dp)
        {
            CancellationToken ct = dp.Parent.CancellationTokenSource.Token;
            string url = dp.Dependency.DownloadUrl;
            string packagePath = dp.PackagePath;
            string packageTmpPath = dp.PackageTmpPath;
            FileInfo fiDest = new FileInfo(packagePath);
            if (!fiDest.Exists || fiDest.Length != dp.TotalBytes)
            {
                FileInfo fiTmp = new FileInfo(packageTmpPath);
                if (!fiTmp.Exists || fiTmp.Length != dp.TotalBytes)
                {
                    if (fiTmp.Exists && fiTmp.Length > dp.TotalBytes)
                    {
                        fiTmp.Delete();
                    }
                    using (HttpClient hc = new HttpClient())
                    {
                        await hc.DownloadAsync(url, packageTmpPath, ct, true, (downloaded, speed) =>
                        {
                            dp.DownloadedBytes = downloaded;
                            dp.Parent.DownloadSpeed = speed;
                            dp.Parent.UpdateDownloadState();
                        });
                    }
                }
                if (File.Exists(packagePath))
                {
                    File.Delete(packagePath);
                }
                File.Move(packageTmpPath, packagePath);
            }
            dp.DownloadedBytes = dp.TotalBytes;
            dp.Parent.UpdateDownloadState();
        }

        /// <summary>
        /// async void and not awaited. It returns early when there is no URL or path, when a
        /// download is already running, or when the cover is already present. The cover is written
        /// to a .tmp file and then moved into place. An IOException ends the attempt. Any other
        /// error is retried every 60 seconds for as long as the product is still in the list.
        /// </summary>
        private async void DownloadProductCover(VRProductWrapper cw)
        {
            string url = cw.CoverUrl;
            string savePath = cw.CoverPath;
            string saveTmp = savePath + ".tmp";
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(savePath))
            {
                return;
            }
            if (cw.IsCoverDownloading)
            {
                return;
            }
            if (cw.IsCoverDownloaded())
            {
                return;
            }
            cw.IsCoverDownloading = true;
            try
            {
                do
                {
                    try
                    {
                        if (File.Exists(saveTmp))
                        {
                            File.Delete(saveTmp);
                        }
                        using (HttpClient client = new HttpClient())
                        {
                            await client.DownloadAsync(url, saveTmp, CancellationToken.None, false);
                        }
                        if (File.Exists(savePath))
                        {
                            File.Delete(savePath);
                        }
                        File.Move(saveTmp, savePath);
                        break;
                    }
                    catch (IOException ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[VR] [DownloadProductCover] failed.\r\n{0}", ex), color: ConsoleColor.Red, writable: true);
                        return;
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[VR] [DownloadProductCover] failed.\r\n{0}", ex), color: ConsoleColor.Red, writable: true);
                        if (_products.Get(cw.Model.ID) == null)
                        {
                            return;//产品已经被删除
                        }
                        await Task.Delay(1000 * 60);//下载失败自动补皮
                    }
                } while (true);
            }
            finally
            {
                cw.IsCoverDownloading = false;
            }
            // The product is looked up again by ID, so no message is sent for one removed in the
            // meantime, for example by a cancelled install. The early returns inside the catch
            // blocks skip the message entirely.
            cw = _products.Get(cw.Model.ID);
            if (cw != null)
            {
                SendProductCoverDownloadedMessage(cw);
            }
        }

        /// <summary>
        /// The send runs on a thread-pool task, so receivers are called off the calling thread. Any
        /// exception they throw is swallowed. The token string is the key listeners register for.
        /// </summary>
        private void SendOpenProductMessage(VRProductWrapper item)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_OpenProductMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Sent by Install(cw) after the Installed status has been saved.
        /// </summary>
        private void SendProductInstalledMessage(VRProductWrapper item)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_ProductInstalledMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Sent by Update(cw) after the new model has been saved.
        /// </summary>
        private void SendProductUdpatedMessage(VRProductWrapper item)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_ProductUpdatedMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Sent once a cover has been moved into place and the product is still listed.
        /// </summary>
        private void SendProductCoverDownloadedMessage(VRProductWrapper item)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_ProductCoverDownloadMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        #endregion

        #region Store

        #region Device Manager

        #region Properties

        /// <summary>
        /// Each device list is locked on itself. The getters return copies taken under the lock, so
        /// callers can enumerate them while the Init methods clear and refill the lists.
        /// </summary>
        private List<DeviceType> _deviceTypes = new List<DeviceType>();

        public IEnumerable<DeviceType> DeviceTypes
        {
            get
            {
                lock (_deviceTypes)
                {
                    return _deviceTypes.ToList();
                }
            }
        }

        private List<Device> _allDevices = new List<Device>();

        public IEnumerable<Device> AllDevices
        {
            get
            {
                lock (_allDevices)
                {
                    return _allDevices.ToList();
                }
            }
        }

        private List<Device> _userDevices = new List<Device>();

        public IEnumerable<Device> UserDevices
        {
            get
            {
                lock (_userDevices)
                {
                    return _userDevices.ToList();
                }
            }
        }

        /// <summary>
        /// Not locked. The getter returns the live list, which InitRegion clears and refills.
        /// </summary>
        private List<Region> _regions = new List<Region>();

        public IEnumerable<Region> Regions
        {
            get { return _regions; }
        }

        /// <summary>
        /// Not locked. The getter returns the live list, which InitCurrency clears and refills.
        /// </summary>
        private List<ExchangeRate> _exchangeRates = new List<ExchangeRate>();

        public IEnumerable<ExchangeRate> ExchangeRates
        {
            get { return _exchangeRates; }
        }

        /// <summary>
        /// Used until RemoteInitAsync picks a region, and whenever the system region matches no
        /// server region. GetClient adds no host prefix while the region is the default.
        /// </summary>
        private const string DefaultRegion = "US";
        private const string DefaultCurrency = "USD";

        private string _currentRegionName = DefaultRegion;
        private string _currentServerCurrency = DefaultCurrency;
        private string _currentCurrencyName = DefaultCurrency;
        /// <summary>
        /// Cached rate for the current server/local currency pair. Its key is the sum of the hash
        /// codes of the two currency names.
        /// </summary>
        private double _currentServerToLocalExchangeRate = 1;
        private long _currentServerToLocalExchangeRateHashCode;

        public Region CurrentRegion
        {
            // Returns null when the current name is not in the loaded list, for example before
            // remote initialisation.
            get { return _regions.FirstOrDefault(p => string.Equals(p.Name, _currentRegionName, StringComparison.InvariantCultureIgnoreCase)); }
        }

        public string CurrentRegionName
        {
            get { return _currentRegionName; }
        }

        public string CurrentCurrencyName
        {
            get { return _currentCurrencyName; }
        }

        /// <summary>
        /// When the hash key of the current pair matches the cached key, the cached rate is
        /// returned. Otherwise it looks up the ExchangeRate for the server currency and, inside it,
        /// the entry for the local currency. When either lookup fails, the previous rate is kept (1
        /// at start) and the key is still updated, so that pair keeps returning the old rate until
        /// the names change.
        /// </summary>
        public double CurrentServerToLocalExchangeRate
        {
            get
            {
                if (_currentServerCurrency.GetHashCode() + _currentCurrencyName.GetHashCode() == _currentServerToLocalExchangeRateHashCode)
                {
                    return _currentServerToLocalExchangeRate;
                }
                var exchangeRate = _exchangeRates.FirstOrDefault(p => string.Equals(p.Currency, _currentServerCurrency, StringComparison.InvariantCultureIgnoreCase));
                if (exchangeRate != null)
                {
                    var exchange = (exchangeRate.Exchanges ?? new List<Exchange>()).FirstOrDefault(p => string.Equals(p.Currency, _currentCurrencyName, StringComparison.InvariantCultureIgnoreCase));
                    if (exchange != null)
                    {
                        _currentServerToLocalExchangeRate = exchange.Rate;
                    }
                }
                _currentServerToLocalExchangeRateHashCode = _currentServerCurrency.GetHashCode() + _currentCurrencyName.GetHashCode();
                return _currentServerToLocalExchangeRate;
            }
        }

        #endregion

        #region Set Region & Currency

        /// <summary>
        /// Does nothing when the region is unchanged, ignoring case, and throws for a region that
        /// is not in the loaded list. The server currency is derived through RegionInfo, so "GB"
        /// gives "GBP". A new region also changes the host that GetClient builds. The local
        /// currency is left as it is.
        /// </summary>
        public void SetCurrentRegion(string regionName)
        {
            if (string.Equals(_currentRegionName, regionName, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            if (!_regions.Any(p => string.Equals(p.Name, regionName, StringComparison.InvariantCultureIgnoreCase)))
            {
                throw new InvalidOperationException(string.Format("Not supported region ({0})", regionName));
            }
            _currentRegionName = regionName;
            _currentServerCurrency = new RegionInfo(regionName).ISOCurrencySymbol;
        }

        /// <summary>
        /// Accepts a currency when any exchange-rate entry lists it as a target. The rate cache
        /// recomputes on the next read because the key changes.
        /// </summary>
        public void SetCurrentCurrency(string currencyName)
        {
            if (string.Equals(_currentCurrencyName, currencyName, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            if (!_exchangeRates.Any(p => (p.Exchanges ?? new List<Exchange>()).Any(e => string.Equals(e.Currency, currencyName, StringComparison.InvariantCultureIgnoreCase))))
            {
                throw new InvalidOperationException(string.Format("Not supported currency ({0})", currencyName));
            }
            _currentCurrencyName = currencyName;
        }

        #endregion

        #region Init Region & Currency

        /// <summary>
        /// GetMainClient always returns a VRClient, which makes the cast needed to reach
        /// InitializeAsync valid.
        /// </summary>
        private async Task InitCommon()
        {
            using (IVRClient client = GetMainClient())
            {
                await ((VRClient)client).InitializeAsync();
            }
        }

        /// <summary>
        /// Disabled regions are dropped, and the system region is resolved on a thread-pool thread.
        /// Only regions with Normal status are picked automatically: first an exact name match,
        /// then a region whose SupportedCountries lists the system region. For example, a system
        /// region "CA" with no "CA" entry picks a Normal region that lists "CA". If nothing
        /// matches, the US/USD defaults are used.
        /// </summary>
        private async Task InitRegion()
        {
            List<Region> regions;
            using (IVRClient client = GetMainClient())
            {
                regions = await client.GetRegionsAsync();
            }
            regions = regions.Where(p => p.Status != RegionStatuses.Disable).ToList();
            _regions.Clear();
            _regions.AddRange(regions);
            var systemRegionName = await Task.Run(() => SystemGeography.GetCurrentRegion().TwoLetterISORegionName);
            //System: {系统地区} => Target : {全等系统地区} || {包含系统地区}
            Region region = regions.FirstOrDefault(p => p.Status == RegionStatuses.Normal && string.Equals(p.Name, systemRegionName, StringComparison.InvariantCultureIgnoreCase));
            if (region == null)
            {
                region = regions.FirstOrDefault(p => p.Status == RegionStatuses.Normal && (p.SupportedCountries ?? new List<string>()).Any(s => string.Equals(s, systemRegionName, StringComparison.InvariantCultureIgnoreCase)));
            }
            if (region != null)
            {
                _currentRegionName = region.Name;
                // RegionInfo throws for a name that is not a valid region. RemoteInitAsync would
                // then fail and reset the remote status.
                _currentServerCurrency = new RegionInfo(region.Name).ISOCurrencySymbol;
            }
            else
            {
                _currentRegionName = DefaultRegion;
                _currentServerCurrency = DefaultCurrency;
            }
        }

        /// <summary>
        /// Replaces the exchange-rate list. The local currency switches to the system currency only
        /// when some ExchangeRate has it as its source Currency; otherwise the previous name stays.
        /// SetCurrentCurrency accepts currencies that appear as targets instead.
        /// </summary>
        private async Task InitCurrency()
        {
            List<ExchangeRate> exchangeRates;
            using (IVRClient client = GetMainClient())
            {
                exchangeRates = await client.GetExchangeRatesAsync();
            }
            _exchangeRates.Clear();
            _exchangeRates.AddRange(exchangeRates);
            var systemCurrencyName = SystemGeography.GetCurrentCurrency().ISOCurrencySymbol;
            if (_exchangeRates.Any(p => string.Equals(p.Currency, systemCurrencyName, StringComparison.InvariantCultureIgnoreCase)))
            {
                _currentCurrencyName = systemCurrencyName;
            }
        }

        #endregion

        #endregion

        #region Service & Client

        private static VRService _default;

        public static VRService Default { get { return _default; } }

        /// <summary>
        /// _deviceFilter is given its default before the singleton is built, because the instance
        /// constructor starts LoadUserConfig, which may later overwrite the filter.
        /// </summary>
        static VRService()
        {
            SupportedDeviceTypes = new int[] { 1, 2 };
            _deviceFilter = DeviceFilters.AllDevices;
            _default = new VRService();
        }

        /// <summary>
        /// LoadUserConfig is async void, so the constructor returns before the saved filter is
        /// applied. CheckInstallationAndUpdating later sets the flag to false.
        /// </summary>
        public VRService()
        {
            Messenger.Default.Register<NotificationMessage<NetworkChangedNotifyMessage>>(this, Messenger_NetworkStatusChanged);
            LoadUserConfig();
            _isUncompletedTaskChecked = true;
        }

        /// <summary>
        /// Allowed only once. The whole body runs on a thread-pool thread and in a fixed order.
        /// ResetUser supplies the user ID that Install later uses. CheckBadContent needs the lists
        /// that InitInstallation builds, and the space calculation runs last on the cleaned list.
        /// ResetUser throws when no user is logged in, and that exception surfaces through the
        /// returned task.
        /// </summary>
        public async Task LocalInitAsync()//只从本地获取数据，不会和服务交互
        {
            if (_localStatus != VRServiceStatuses.NotInitialized)
            {
                throw new InvalidOperationException("Already initialized.");
            }
            await Task.Run(() =>
            {
                _localStatus = VRServiceStatuses.Initializing;
                SendLocalInitStatusChangedMessage(_localStatus);
                ResetUser();
                InitInstallation();
                CheckBadContent();
                CaculateLibrariesSpace();
                _localStatus = VRServiceStatuses.Initialized;
                SendLocalInitStatusChangedMessage(_localStatus);
            });
        }

        /// <summary>
        /// Requires an online account and NotInitialized status. InitRegion must run before the
        /// device loads because GetClient builds its host from the current region. On any failure
        /// the status returns to NotInitialized, a failure message is sent, and the exception is
        /// rethrown, so a later call can retry. Only after success are pending installations and
        /// updates resumed.
        /// </summary>
        public async Task RemoteInitAsync()//远程会调用到本地的数据
        {
            if (!AccountService.IsOnline)
            {
                throw new InvalidOperationException("User is offline.");
            }
            if (_remoteStatus != VRServiceStatuses.NotInitialized)
            {
                throw new InvalidOperationException("Already initialized.");
            }
            _remoteStatus = VRServiceStatuses.Initializing;
            SendRemoteInitStatusChangedMessage(_remoteStatus);
            try
            {
                ResetUser();
                await InitCommon();
                await InitRegion();
                await InitCurrency();
                await InitDeviceTypes();
                await InitAllDevices();
                await InitUserDevices();
                _remoteStatus = VRServiceStatuses.Initialized;
                SendRemoteInitStatusChangedMessage(_remoteStatus);
            }
            catch (Exception ex)
            {
                _remoteStatus = VRServiceStatuses.NotInitialized;
                SendRemoteInitStatusChangedMessage(_remoteStatus);
                SendRemoteInitFailedMessage(ex);
                throw;
            }
            CheckInstallationAndUpdating();
        }

        /// <summary>
        /// Forces the status back so that RemoteInitAsync passes its guard again, reloading
        /// credentials and every server list.
        /// </summary>
        public async Task RemoteResetAsync()
        {
            _remoteStatus = VRServiceStatuses.NotInitialized;
            SendRemoteInitStatusChangedMessage(_remoteStatus);
            await RemoteInitAsync();
        }

        /// <summary>
        /// async void, so callers do not wait for it. It runs only after local initialisation,
        /// first resuming installations and then checking for updates, in that order.
        /// </summary>
        public async void CheckInstallationAndUpdating()
        {
            if (_localStatus == VRServiceStatuses.Initialized)
            {
                _isUncompletedTaskChecked = false;
                await CheckInstallationContinue();
                await CheckUpdating();
            }
        }

        public IVRClient GetClient()
        {
            Settings config = Settings.Default;
            string defaultAddress = config.VRServerApiAddress ?? string.Empty;
            string defaultVersion = config.VRServerApiVersion ?? string.Empty;

            string protocol = "http://";
            if (defaultAddress.StartsWith("https://"))
            {
                protocol = "https://";
            }
            string realServerAddress = defaultAddress.Replace(protocol, string.Empty);
            // a host written as an IP address (the address pointed at this machine) has no region names under it
            if (!UtilityHelper.IsIPAddressHost(defaultAddress) && !string.Equals(_currentRegionName, DefaultRegion, StringComparison.InvariantCultureIgnoreCase))
            {
                realServerAddress = string.Format("{0}.{1}", _currentRegionName.ToLowerInvariant(), realServerAddress);
            }
            realServerAddress = string.Format("{0}{1}", protocol, realServerAddress);
            return new VRClient(realServerAddress, defaultVersion, _userID, _userAccount, _userToken);
        }

        //调用gmaed过来的本地接口，只需要指定default server，不需要指定region
        public IVRClient GetMainClient()
        {
            // Unlike GetClient, the configured address is used as it is, with no region prefix and
            // no scheme added. It carries the same user credentials.
            Settings config = Settings.Default;
            string defaultAddress = config.VRServerApiAddress ?? string.Empty;
            string defaultVersion = config.VRServerApiVersion ?? string.Empty;
            return new VRClient(defaultAddress, defaultVersion, _userID, _userAccount, _userToken);
        }

        private VRServiceStatuses _remoteStatus;
        private VRServiceStatuses _localStatus;

        private async void Messenger_NetworkStatusChanged(NotificationMessage<NetworkChangedNotifyMessage> msg)//目前只处理在线切离线
        {
            //远程未初始化完成时还无法获取服务器时间
            if (_remoteStatus != VRServiceStatuses.Initialized)
            {
                return;
            }
            // Online resumes pending installations and then checks updates. Offline stops only the
            // product currently processing; other waiting wrappers stay queued and the loop moves
            // on to them.
            var status = msg.Content.Status;
            var isManualOfflineMode = msg.Content.IsManualOfflineMode;
            if (status == NetworkStatus.Online)
            {
                await CheckInstallationContinue();
                await CheckUpdating();
            }
            else if (status == NetworkStatus.Offline)
            {
                Stop();
            }
        }

        /// <summary>
        /// The server is queried outside the lock and the list is swapped under it. A null list in
        /// the page becomes an empty list.
        /// </summary>
        private async Task InitDeviceTypes()
        {
            DeviceTypesPage page;
            using (IVRClient client = GetClient())
            {
                page = await client.GetDeviceTypesAsync();
            }
            lock (_deviceTypes)
            {
                _deviceTypes.Clear();
                _deviceTypes.AddRange(page.DeviceTypes ?? new List<DeviceType>());
            }
        }

        private async Task InitAllDevices()
        {
            DevicesPage page;
            using (IVRClient client = GetClient())
            {
                // Page 0 with a size of int.MaxValue asks for every device in a single page.
                page = await client.GetDevicesAsync(SupportedDeviceTypes, 0, int.MaxValue, string.Empty);
            }
            lock (_allDevices)
            {
                _allDevices.Clear();
                _allDevices.AddRange(page.Devices ?? new List<Device>());
            }
        }

        private async Task InitUserDevices()
        {
            DevicesPage page;
            using (IVRClient client = GetClient())
            {
                page = await client.GetUserDevicesAsync(0, int.MaxValue, string.Empty);
            }
            lock (_userDevices)
            {
                _userDevices.Clear();
                _userDevices.AddRange(page.Devices ?? new List<Device>());
            }
        }

        /// <summary>
        /// Copies the server ID, e-mail and token of the stored user. A null value becomes an empty
        /// string. Both initialisations call this first, because GetClient and GetMainClient pass
        /// these values to every client.
        /// </summary>
        private void ResetUser()
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            if (user == null)
            {
                throw new Exception("User not login");
            }
            _userID = user.ServerID ?? string.Empty;
            _userAccount = user.EMailAddress ?? string.Empty;
            _userToken = user.ServerToken ?? string.Empty;
        }

        private void SendRemoteInitStatusChangedMessage(VRServiceStatuses status)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRServiceStatuses>(this, status), "VRService_RemoteInitStatusChangedMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        public void SendRemoteInitFailedMessage(Exception ex)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<Exception>(this, ex), "VRService_RemoteInitFailedMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        private void SendLocalInitStatusChangedMessage(VRServiceStatuses status)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRServiceStatuses>(this, status), "VRService_LocalInitStatusChangedMessage");//或者FilterName；Filter  for VM2V
                }
                catch
                {
                }
            });
        }

        #endregion

        #region Devices

        /// <summary>
        /// Static, so every instance shares one filter even though it is reached through an
        /// instance property.
        /// </summary>
        private static DeviceFilters _deviceFilter;

        /// <summary>
        /// Prefers the "en" entry in Languages and falls back to Name. An unknown ID gives
        /// "Devices".
        /// </summary>
        public string GetDeviceTypeName(int id)
        {
            lock (_deviceTypes)
            {
                DeviceType type = _deviceTypes.FirstOrDefault(p => p.ID == id);
                if (type != null)
                {
                    if (type.Languages.ContainsKey("en"))
                    {
                        return type.Languages["en"];
                    }
                    return type.Name;
                }
            }
            return "Devices";
        }

        /// <summary>
        /// Returns the position in the current order of _deviceTypes, or -1 when the ID is absent.
        /// </summary>
        public int GetDeviceTypeIndexByID(int id)
        {
            lock (_deviceTypes)
            {
                for (int index = 0; index < _deviceTypes.Count; index++)
                {
                    if (_deviceTypes[index].ID == id)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        public DeviceFilters DeviceFilter
        {
            get { return _deviceFilter; }
            // Each assignment is saved in the background through SaveDeviceFilter, which is not
            // awaited.
            set
            {
                _deviceFilter = value;
                SaveDeviceFilter();
            }
        }

        /// <summary>
        /// Changes only the local list. A device whose ID is already present is ignored.
        /// </summary>
        public void AddUserDevice(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            lock (_userDevices)
            {
                if (!_userDevices.Any(p => p.ID == device.ID))
                {
                    _userDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Removes the first device with the given ID. An unknown ID does nothing.
        /// </summary>
        public void RemoveUserDevice(int id)
        {
            lock (_userDevices)
            {
                var userDevicesIndex = _userDevices.FindIndex(p => p.ID == id);
                if (userDevicesIndex >= 0)
                {
                    _userDevices.RemoveAt(userDevicesIndex);
                }
            }
        }

        #endregion

        #region User

        private string _userID;
        private string _userAccount;
        private string _userToken;
        private bool _isUncompletedTaskChecked;

        public string UserID
        {
            get { return _userID; }
        }

        public string UserAccount
        {
            get { return _userAccount; }
        }

        public string UserToken
        {
            get { return _userToken; }
        }

        public VRServiceStatuses LocalStatus
        {
            get { return _localStatus; }
        }

        public VRServiceStatuses RemoteStatus
        {
            get { return _remoteStatus; }
        }

        public bool IsUncompletedTaskChecked
        {
            get { return _isUncompletedTaskChecked; }
        }

        /// <summary>
        /// Called from the constructor without being awaited. A failure only logs, and the filter
        /// keeps its default value.
        /// </summary>
        private async void LoadUserConfig()
        {
            try
            {
                VRConfig cfg = await VRConfig.GetConfigAsync();
                _deviceFilter = cfg.DeviceFilter;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VRService] [LoadUserConfig] failed: {0}", ex), color: ConsoleColor.Red, writable: true);
            }
        }

        /// <summary>
        /// Reads the stored config, sets the filter and writes the config back. Failures are logged
        /// and not rethrown.
        /// </summary>
        private async void SaveDeviceFilter()
        {
            try
            {
                VRConfig cfg = await VRConfig.GetConfigAsync();
                cfg.DeviceFilter = _deviceFilter;
                await VRConfig.UpdateConfigAsync(cfg);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VRService] [LoadUserConfig] failed: {0}", ex), color: ConsoleColor.Red, writable: true);
            }
        }

        #endregion

        #region Libraries

        private VRLibraryWrapperList _libraries = new VRLibraryWrapperList();

        public IEnumerable<VRLibraryWrapper> Libraries { get { return _libraries; } }

        public VRLibraryWrapper GetLibrary(int id)
        {
            return _libraries.Get(id);
        }

        /// <summary>
        /// The 170-character limit applies to the raw input. An existing folder is accepted when it
        /// is empty or already holds a content database where a wrapper for that path would look; a
        /// temporary wrapper is built only to compute that location. After formatting, duplicate
        /// and nested paths are refused. A found database has its products imported, and their
        /// pending work is resumed.
        /// </summary>
        public void AddLibrary(string path)
        {
            //邦定库路径校验没有格式化之前的路径
            if (path != null && path.Length > 170)
            {
                throw new Exception("Path is too long, can not be bigger than 170");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (directoryInfo.Exists)
            {
                if (!File.Exists(new VRLibraryWrapper(new VRLibrary { Path = path }).ContentDBPath) && directoryInfo.EnumerateFileSystemInfos().Any())
                {
                    throw new NewLibraryNotEmptyException();
                }
            }
            // The ID is taken before the duplicate and nested checks. It is used only once the
            // library record is saved.
            int id = _libraries.GetNewID();
            path = FormatGameLibraryPath(path);
            if (_libraries.Contains(path))
            {
                throw new LibraryAlreadyExistException();
            }
            if (_libraries.Nested(path))//暂不考虑多层包含
            {
                throw new Exception("Can not create library in a library");
            }
            VRLibrary model = new VRLibrary();
            model.ID = id;
            model.Path = path;
            model.Save();
            VRLibraryWrapper wrapper = _libraries.Add(model);
            if (File.Exists(wrapper.ContentDBPath))
            {
                var vrProducts = VRProduct.GetAll2(wrapper.ContentDBPath);
                wrapper.ProductCount = vrProducts.Count;
                foreach (VRProduct product in vrProducts)
                {
                    VRProductWrapper pw = _products.Add(product);
                    pw.Status = VRProductWrapperStatuses.Normal;
                    pw.Library = wrapper;
                }
                CheckInstallationAndUpdating();
            }
            wrapper.CreateDirectory();
            wrapper.SpaceStatus = VRLibrarySpaceStatuses.None;
            CaculateLibrariesSpace();
        }

        /// <summary>
        /// An unknown ID does nothing. The main library and libraries that still count products are
        /// refused. The record is removed first, then the folder is deleted on a thread-pool
        /// thread, and any error from that deletion is ignored.
        /// </summary>
        public async Task DeleteLibrary(int id)
        {
            VRLibraryWrapper wrapper = _libraries.Get(id);
            if (wrapper == null)
            {
                return;
            }
            if (IsMainLibrary(wrapper))
            {
                throw new MainLibraryCanNotBeDeletedException();
            }
            if (wrapper.ProductCount > 0)
            {
                throw new LibraryHasContentsInstalledYetException();
            }
            wrapper.Model.Delete();
            _libraries.Remove(wrapper);
            try
            {
                await Task.Run(() =>
                {
                    wrapper.DeleteDirectory();
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns forward slashes into backslashes and strips one trailing backslash, so "D:/VR/"
        /// becomes "D:\VR". Blank input throws.
        /// </summary>
        private string FormatGameLibraryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("path can not be empty");
            }
            path = path.Replace('/', '\\');
            if (path.Last() == '\\')
            {
                path = path.Substring(0, path.Length - 1);
            }
            return path;
        }

        /// <summary>
        /// Ignored while a calculation is running. Otherwise every library is marked for
        /// recalculation before the worker starts.
        /// </summary>
        public void RecaculateLibrariesSpace()
        {
            if (_isCaculatingLibrariesSpace)
            {
                return;
            }
            foreach (var library in _libraries)
            {
                library.SpaceStatus = VRLibrarySpaceStatuses.None;
            }
            CaculateLibrariesSpace();
        }

        private bool _isCaculatingLibrariesSpace = false;

        /// <summary>
        /// Starts the background worker unless one is already running. Libraries marked None since
        /// then are handled by the running worker's loop.
        /// </summary>
        private void CaculateLibrariesSpace()
        {
            if (_isCaculatingLibrariesSpace)
            {
                return;
            }
            Task.Run(new Action(CaculateGameLibrariesSpaceBase));
        }

        /// <summary>
        /// Repeats until GetSpaceNeedUpdate returns no library. Each library gets the free space of
        /// its drive and the recursive size of its folder. An exception marks only that library
        /// CaculateFailed, and the loop continues.
        /// </summary>
        private void CaculateGameLibrariesSpaceBase()
        {
            _isCaculatingLibrariesSpace = true;
            try
            {
                do
                {
                    var wrapper = _libraries.GetSpaceNeedUpdate();
                    if (wrapper == null)
                    {
                        break;
                    }
                    try
                    {
                        wrapper.SpaceStatus = VRLibrarySpaceStatuses.Caculating;
                        DirectoryInfo di = new DirectoryInfo(wrapper.Model.Path);
                        // di.Root.Name gives the drive root, for example "D:\" for D:\VR, which is
                        // what DriveInfo needs.
                        DriveInfo drive = new DriveInfo(di.Root.Name);
                        wrapper.AvailableBytes = drive.AvailableFreeSpace;
                        wrapper.UsedBytes = CaculateDirectorySize(di);
                        wrapper.SpaceStatus = VRLibrarySpaceStatuses.Normal;
                    }
                    catch
                    {
                        wrapper.SpaceStatus = VRLibrarySpaceStatuses.CaculateFailed;
                    }
                }
                while (true);
            }
            finally
            {
                _isCaculatingLibrariesSpace = false;
            }
        }

        /// <summary>
        /// Adds up file lengths recursively. An unreadable folder throws, and the worker turns that
        /// into CaculateFailed.
        /// </summary>
        private long CaculateDirectorySize(DirectoryInfo di)
        {
            long result = 0L;
            foreach (FileInfo file in di.GetFiles())
            {
                result += file.Length;
            }
            foreach (DirectoryInfo directory in di.GetDirectories())
            {
                result += CaculateDirectorySize(directory);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Exact case-insensitive string comparison, so the same folder written with a trailing
        /// separator or with forward slashes does not count as the main library.
        /// </summary>
        private bool IsMainLibrary(VRLibraryWrapper wrapper)
        {
            return string.Equals(ConstantResource.VRDirectory, wrapper.Model.Path, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

        #endregion
    }
}
