/*
 * Runs one game's save synchronisation against a cloud drive as a small state machine. Sync first
 * gathers three views of the save: the cloud metadata xml, the newest local save file's UTC modify
 * time and MD5, and the bind record kept per user account and game name. It then picks a sync type
 * by MD5 or by time, asks the user through a modal dialog on conflict, and uploads or downloads
 * through DoProcess retries. Outcomes are written straight onto gameSave.game (SyncState,
 * SyncedSavesTime, UploadedBytes, PriorityLevel) for the UI, while State, Result and StatusChanged
 * report the run. Cancel switches State to Cancelling, which the retry loop and transfer steps
 * check, and a Sync requested meanwhile is queued through isWaitSync.
 */
using Ixtelin.CloudDrive;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.MVVM.Messaging;


using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Model;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    /// <summary>
    /// One instance serves one CurrentSyncGame; State, isWaitSync and the cloud sizes are plain
    /// fields read and written across awaits with no locking, so Sync, Cancel and CheckState share
    /// them directly.
    /// </summary>
    public class GameSaveSyncProcesser
    {
        /// <summary>
        /// The save being synced; every step reads and writes its game and timeDetail members, so
        /// together they hold the working state of a run.
        /// </summary>
        private CurrentSyncGame gameSave;
        private GameSaveThirdPartyCloudService syncThirdPartyCloudService;

        /// <summary>
        /// Both sizes stay at -1 until GetCloudSpaceInfo first succeeds; CheckUploadSpace only
        /// reads them after such a success.
        /// </summary>
        private long cloudUsedSize = -1;
        private long cloudTotalSize = -1;
        /// <summary>
        /// Set when Sync is called while a cancel is still unwinding; the running Sync checks it on
        /// exit and starts again, and Cancel clears it.
        /// </summary>
        private bool isWaitSync = false;
        /// <summary>
        /// Shape of a retryable step for DoProcess: true means done, false means try again.
        /// </summary>
        private delegate Task<bool> BoolTaskProcess();

        public GameSaveSyncProcesser(CurrentSyncGame gs, GameSaveThirdPartyCloudService service)
        {
            this.gameSave = gs;
            this.syncThirdPartyCloudService = service;
            this.State = GsSyncManagerStates.None;
            Result = GsSyncManagerResults.None;
        }

        public CurrentSyncGame GameSave
        {
            get
            {
                return gameSave;
            }
        }

        /// <summary>
        /// None at start, Syncing during a run, Cancelling after Cancel hits a running sync,
        /// Proceed once Sync finishes; only Syncing makes a new Sync return at once.
        /// </summary>
        public GsSyncManagerStates State
        {
            get;
            private set;
        }

        /// <summary>
        /// Outcome of the last run, written by whichever step decides it: Error, NotEnoughSpace,
        /// Succeed or None.
        /// </summary>
        public GsSyncManagerResults Result
        {
            get;
            private set;
        }

        public long CloudTotalSize
        {
            get
            {
                return cloudTotalSize;
            }

            private set
            {
                cloudTotalSize = value;
            }
        }

        public long CloudUsedSize
        {
            get
            {
                return cloudUsedSize;
            }

            private set
            {
                cloudUsedSize = value;
            }
        }
        /// <summary>
        /// Raised when a run finishes or a cancel begins; subscribers read State and Result from
        /// the sender.
        /// </summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// Runs a full pass: gather info, decide the type, transfer. A call while Syncing is
        /// ignored; a call while Cancelling is remembered and replayed once the cancelled run
        /// unwinds. Example: Sync, then Cancel, then Sync: the second Sync returns at once, the
        /// first run ends, sees isWaitSync with State still Cancelling, resets State to None and
        /// calls Sync again.
        /// </summary>
        public async Task Sync()
        {
            if (this.State == GsSyncManagerStates.Syncing)
            {
                return;
            }

            // Marked Detecting even when the call is only queued, so the game shows as waiting.
            gameSave.game.SyncState = GameSaveSyncState.Detecting;

            if (State == GsSyncManagerStates.Cancelling)
            {
                isWaitSync = true;
                return;
            }

            
            this.State = GsSyncManagerStates.Syncing;

            // A Cancel during this pause is seen by DoProcess before its first attempt, which
            // makes info gathering fail and the run end as Error.
            await Task.Delay(400);

            //get information from cloud, local and lastTime info save in kel 
            if (await this.GetItemSyncInfo())
            {
                //get type by modifyTime or md5
                await this.SyncCore();
            }
            else
            {
                // Info gathering failed, including when a cancel stopped the xml retries, so the
                // run ends without any transfer.
                Result = GsSyncManagerResults.Error;
                gameSave.game.SyncState = GameSaveSyncState.EndSync;
            }

            if (isWaitSync)
            {
                isWaitSync = false;
                if (State == GsSyncManagerStates.Cancelling)
                {
                    State = GsSyncManagerStates.None;
                    // Starts a fresh run for the queued request; State None lets it past both
                    // guards at the top.
                    await Sync();
                }
                else
                {
                    State = GsSyncManagerStates.Proceed;
                    this.RaiseStatusChanged();
                }
            }
            else
            {
                State = GsSyncManagerStates.Proceed;
                RaiseStatusChanged();
            }
        }

        /// <summary>
        /// Resets the game's display state whatever State is, and lowers its priority to None if it
        /// was above. Only a running sync is actually interrupted: State becomes Cancelling, which
        /// DoProcess and the transfer steps check, and the cloud service is told to cancel its
        /// current transfer.
        /// </summary>
        public async Task Cancel()
        {
            gameSave.game.SyncState = GameSaveSyncState.EndSync;
            gameSave.game.SyncedSavesTime = null;

            if (gameSave.game.PriorityLevel > AnsyPriorityLevel.AnsyLevel_Low)
            {
                gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
            }

            // Drops any queued Sync, so cancelling also cancels a pending restart.
            isWaitSync = false;

            if (this.State == GsSyncManagerStates.Syncing)
            {
                State = GsSyncManagerStates.Cancelling;
                RaiseStatusChanged();
                //underlying sync util will delete sync root by itself.
                await this.syncThirdPartyCloudService.CancelAsync();
            }
        }

        /// <summary>
        /// Works out the sync type without transferring anything. A selected game in conflict has
        /// its stored preference reset to Cancel, so the next Sync asks the user again. A
        /// selected game with nothing to do and a known size is marked as synced now and returns
        /// true at once, skipping the reset at the end. Returns false only when info gathering
        /// fails.
        /// </summary>
        public async Task<bool> CheckState()
        {
            bool result = true;
            if (await this.GetItemSyncInfo())
            {
                if (gameSave.game.IsSelected)
                {
                    if (gameSave.syncType == ManageGameAnsyType.ManageGame_Conflict)
                    {
                        gameSave.game.SyncDirectionWhenConfic = SyncGameSaveDirection.Cancel;
                    }
                    else if (gameSave.syncType == ManageGameAnsyType.ManageGame_None && gameSave.game.TotalBytes > 0)
                    {
                        gameSave.game.IsSyncedRecent = true;
                        gameSave.game.SyncState = GameSaveSyncState.EndSync;
                        gameSave.game.UploadedBytes = gameSave.game.TotalBytes;
                        gameSave.game.SyncedSavesTime = DateTime.Now;
                        Result = GsSyncManagerResults.None;
                        return true;
                    }
                }
            }
            else
            {
                result = false;
            }

            // Every other path leaves the game shown as not run and not synced.
            gameSave.game.SyncState = GameSaveSyncState.EndSync;
            gameSave.game.SyncedSavesTime = null;
            return result;
        }

        /// <summary>
        /// Passes null as the event args, so handlers must take everything from the sender.
        /// </summary>
        private void RaiseStatusChanged()
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, null);
            }
        }

        /// <summary>
        /// Runs task up to retryTime times, waiting delayTick ms after each failure, and stops
        /// early on success or once State is Cancelling. Example with the defaults: fail, wait 3 s,
        /// fail, wait 3 s, succeed gives true after about 6 s of waiting; three failures give
        /// false. With retryTime 0 or less the loop never runs and true is returned without calling
        /// task.
        /// </summary>
        private async Task<bool> DoProcess(BoolTaskProcess task, int retryTime = 3, int delayTick = 3000)
        {
            bool result = true;
            int originalTime = retryTime;
            while (originalTime > 0)
            {
                // Checked before each attempt, so a cancel that arrives during a delay ends the
                // retries with false.
                if (State == GsSyncManagerStates.Cancelling)
                {
                    result = false;
                    break;
                }

                if (await task())
                {
                    result = true;
                    break;
                }
                else
                {
                    result = false;
                }
                
                await Task.Delay(delayTick);
                originalTime--;
            }

            return result;
        }

        /// <summary>
        /// Fills gameSave.timeDetail in a fixed order: the cloud xml (retried), then the cloud and
        /// bind data, then the local files, and only then decides the sync type. GetSyncDirection
        /// needs all three sources, so any failure returns false before it runs.
        /// </summary>
        private async Task<bool> GetItemSyncInfo()
        {
            this.Log("GetItemSyncInfo enter");
            var result = true;

            // it means local application data has no xml file or read it failed. So sync process, don't do any backup.
            if (await this.DoProcess(this.GetThirdPartCloudXml))
            {
                // success. we conside it was there or not.
                if (!await this.GetItemSyncServerInfo())
                {
                    this.Log("GetItemSyncInfo failed");
                    result = false;
                }
            }
            else
            {
                // check xml failed
                result = false;
            }

            // we don't  judge isn't finished or not, just recording...
            if (result)
            {
                if (!await this.GetItemSyncLocalInfo())
                {
                    this.Log("GetItemSyncLocalInfo failed");
                    result = false;
                }
            }

            if (result)
            {
                this.GetSyncDirection();
            }

            this.Log("GetItemSyncInfo Leave");
            return result;
        }

        /// <summary>
        /// Downloads the cloud metadata xml into the game's local xml folder. True means the folder
        /// now reflects the cloud: it either holds the downloaded xml or the cloud has none. A
        /// first FILE_NOT_FAOUNT triggers one more attempt, and a repeat counts as no cloud xml.
        /// Null, cancel, cover-failed or any other code returns false, so DoProcess tries again.
        /// </summary>
        private async Task<bool> GetThirdPartCloudXml()
        {
            // we don't care whether it has some folder or file
            
            var localSourceXmlPath = ConstantResource.GameSaveXmlDirectory + gameSave.game.ConverterName + "/";
            var cloudSourceXmlPath = syncThirdPartyCloudService.GetCloudBaseDirectory() + gameSave.game.ConverterName + "/" + gameSave.game.ConverterName + ".xml";

            // The old folder is removed first so that, when the cloud has no xml,
            // GetItemSyncServerInfo cannot read a stale copy; a failed delete is ignored.
            if (Directory.Exists(localSourceXmlPath))
            {
                try
                {
                    Directory.Delete(localSourceXmlPath, true);
                }
                catch
                {
                }
            }

            // The target is the folder; GetItemSyncServerInfo later reads ConverterName.xml from
            // it.
            var downLoadRsult = await this.syncThirdPartyCloudService.DownloadFileAsync(cloudSourceXmlPath, localSourceXmlPath);
            if (downLoadRsult == null || downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.CLOUD_CANCEL || downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.CLOUD_COVER_FAILED)
            {
                return false;
            }
            else if (downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.SUCCESS)
            {
                // perfect! we can use ourself app data path folder.
                return true;
            }
            else if (downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.FILE_NOT_FAOUNT)
            {
               
                // On this second attempt a missing file is accepted as the cloud having no xml.
                downLoadRsult = await this.syncThirdPartyCloudService.DownloadFileAsync(cloudSourceXmlPath, localSourceXmlPath);
                if (downLoadRsult == null || downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.CLOUD_CANCEL || downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.CLOUD_COVER_FAILED)
                {
                    return false;
                }
                else if (downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.SUCCESS || downLoadRsult.CustomErrorCode == CustomErrorCodeEnum.FILE_NOT_FAOUNT)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
          
        }

        /// <summary>
        /// Reads only local data: the xml just downloaded and the bind record, copying the cloud
        /// time, size and MD5 into timeDetail. It fails only when GetDownloadDirectoryAsync reports
        /// false; a missing or unreadable xml is treated as there being no cloud copy.
        /// </summary>
        private async Task<bool> GetItemSyncServerInfo()
        {
            Log("GetItemSyncServerInfo :enter");
            if (!await GameSaveDirectoryService.GetDownloadDirectoryAsync(gameSave.game))
            {
                Log("GetItemSyncServerInfo :temp async directory invalid");
                return false;
            }

            var localSourceXmlPath = ConstantResource.GameSaveXmlDirectory + gameSave.game.ConverterName + "/" + gameSave.game.ConverterName + ".xml";

            GameSaveSyncInfo cloudXMLInfo = null;
            if (File.Exists(localSourceXmlPath))
            {
                try
                {
                    // Deserialization errors are swallowed, which leaves cloudXMLInfo null just as
                    // if the xml were absent.
                    cloudXMLInfo = XmlHelper.DeserializeFromFile<GameSaveSyncInfo>(localSourceXmlPath);   
                }
                catch
                {
                }
            }
            else
            {
                Log("GetItemSyncServerInfo :localSourceXmlPath is not exist :" + localSourceXmlPath);
            }
            
            // Created on first use so the assignments below and GetItemSyncLocalInfo can write
            // into it.
            if (gameSave.timeDetail == null)
            {
                gameSave.timeDetail = new GameTimeDetail();
            }
            // cloudTimeUTC and cloudFileMD5 set here are the values the sync type decisions test
            // to see whether a cloud copy exists.
            if (cloudXMLInfo != null)
            {
                gameSave.timeDetail.lastSyncTime = cloudXMLInfo.SyncedSavesTime;
                gameSave.timeDetail.cloudTimeUTC = cloudXMLInfo.FileLastModifyTimeUTC;
                gameSave.timeDetail.cloudTimeLocalStr = cloudXMLInfo.FileLastModifyTimeLocalStr;
                gameSave.timeDetail.timeZoneID = cloudXMLInfo.TimeZoneID;
                gameSave.timeDetail.totalBytes = cloudXMLInfo.GameSavesSize;
                gameSave.timeDetail.cloudFileMD5 = cloudXMLInfo.FileMD5;

                gameSave.game.FileLastModifyTimeUTC = cloudXMLInfo.FileLastModifyTimeUTC;
                gameSave.game.SyncedSavesTime = cloudXMLInfo.SyncedSavesTime;
            }
            else
            {
                //there is no xml,no exist
                gameSave.timeDetail.cloudTimeUTC = null;
                gameSave.timeDetail.cloudTimeLocalStr = null;
                gameSave.game.FileLastModifyTimeUTC =null;
                gameSave.game.SyncedSavesTime = null;
                gameSave.timeDetail.cloudFileMD5 = null;
            }

            // The bind record holds the time and MD5 saved after the last successful transfer by
            // this account. When it has neither, the earlier kelBindTime and kelBindMD5 in
            // timeDetail are left as they were.
            GameSaveDirectoryService.BindTimeData bindInfo = GameSaveDirectoryService.GetKelBindTime(ConstantResource.CurrentUserAccount, gameSave.game.GameName);
            if (!string.IsNullOrEmpty(bindInfo.FileMD5) || bindInfo.BindTime.HasValue)
            {
                gameSave.timeDetail.kelBindTime = bindInfo.BindTime;
                gameSave.timeDetail.kelBindMD5 = bindInfo.FileMD5;
            }
            else
            {
                Log("GetItemSyncServerInfo :Get bindInfo from kel failed :" + gameSave.game.GameName);
            }

            Log("GetItemSyncServerInfo :Leave");
            return true;
        }

        /// <summary>
        /// Finds the newest file across the save path and the registry path and keeps its UTC
        /// modify time and MD5 as the local side of the comparison. Any exception fails the whole
        /// info step.
        /// </summary>
        private async Task<bool> GetItemSyncLocalInfo()
        {
            this.Log("GetItemSyncLocalInfo enter");
            try
            {
                string filePath = null;

                var directoryLastModify = await GameSaveDirectoryService.GetDirectoryCollectionModifyTimeAsync(gameSave.game.GameSavesPath, gameSave.game.GameRegistyPath);
                // A null result leaves modifyTimeUTC and localFileMD5 as they were.
                if (directoryLastModify != null)
                {
                    filePath = directoryLastModify.Item1;
                    gameSave.timeDetail.modifyTimeUTC = directoryLastModify.Item2;
                    gameSave.timeDetail.localFileMD5 = await GameSaveDirectoryService.GetFileMd5Async(filePath);
                }

               if (gameSave.timeDetail.modifyTimeUTC == null)
                {
                    gameSave.timeDetail.modifyTimeLocalStr = null;
                }
                else
                {
                    this.Log("GetGameSavesLastModifyTime the file [ " + gameSave.game.GameName + " ]:" + filePath);
                    DateTime tempLocalTime = gameSave.timeDetail.modifyTimeUTC.Value.ToLocalTime();
                    // Formatted to the minute, and GetSyncTypeByModifyTime compares this string
                    // with cloudTimeLocalStr, so two times within the same minute count as equal:
                    // 10:05:12 and 10:05:48 both give the same string.
                    gameSave.timeDetail.modifyTimeLocalStr = tempLocalTime.ToString("yyyy-MM-dd HH:mm");
                }
            }
            catch
            {
                Log("GetItemSyncLocalInfo failed:" + gameSave.game.GameName);
                return false;
            }

            this.Log("GetItemSyncLocalInfo Leave");
            return true;
        }

        /// <summary>
        /// Time-based comparison is used when the cloud has a time but no MD5, or when the local
        /// MD5 is the string "-1"; otherwise MD5 comparison is used, including when neither side
        /// has anything. The chosen method writes gameSave.syncType, and this method always returns
        /// true.
        /// </summary>
        private bool GetSyncDirection()
        {
            if ((gameSave.timeDetail.cloudTimeUTC != null && string.IsNullOrEmpty(gameSave.timeDetail.cloudFileMD5)) || (gameSave.timeDetail.localFileMD5 != null && gameSave.timeDetail.localFileMD5.Equals("-1")))
            {
                this.GetSyncTypeByModifyTime();
            }
            else
            {
                this.GetSyncTypeByFileMD5();
            }

            return true;
        }

        /// <summary>
        /// Decides by times when MD5 can't be used. No local time gives Download if the cloud has a
        /// time, else Noqueal. A local time with no cloud time gives Upload. With both present: the
        /// same minute string gives Noqueal; a different time zone recorded in the cloud xml gives
        /// the stored preference or a conflict; a local time equal to the bind time lets the newer
        /// side win; no bind time makes only equal times Noqueal; any other bind time gives the
        /// preference or a conflict.
        /// </summary>
        private bool GetSyncTypeByModifyTime()
        {
            this.Log("get game sync type begain");
            
            try
            {
                Log("localTimeUTC=" + gameSave.timeDetail.modifyTimeUTC + "  cloudTimeUTC=" + gameSave.timeDetail.cloudTimeUTC + "  kelBindTime" + gameSave.timeDetail.kelBindTime
                    + "  localTimeStr=" + gameSave.timeDetail.modifyTimeLocalStr + "  cloudTimeStr=" + gameSave.timeDetail.cloudTimeLocalStr
                    + "  localTimeZone=" + TimeZoneInfo.Local.Id + "  cloudTimeZone=" + gameSave.timeDetail.timeZoneID
                    );
                
                if (gameSave.timeDetail.modifyTimeUTC == null)
                {
                    if (gameSave.timeDetail.cloudTimeUTC != null)
                    {
                        // but it's not sync before                       
                        gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                    }
                    else
                    {
                        gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                    }

                    return true;
                }
                else
                {
                    if (gameSave.timeDetail.cloudTimeUTC == null)
                    {
                        gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                        return true;
                    }
                    else
                    {
                        // Compares the minute-precision local strings described in
                        // GetItemSyncLocalInfo; an empty local string never matches.
                        if (!string.IsNullOrEmpty(gameSave.timeDetail.modifyTimeLocalStr) && gameSave.timeDetail.modifyTimeLocalStr == gameSave.timeDetail.cloudTimeLocalStr)
                        {
                            gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                            return true;
                        }

                        // first from different PC and they duplicated their modify time.
                        if (gameSave.timeDetail.timeZoneID != null
                            && gameSave.timeDetail.timeZoneID != TimeZoneInfo.Local.Id)
                        {
                            // A preference saved by an earlier conflict choice is reused.
                            // LocalToCloud maps to Download and CloudToLocal to Upload, the same
                            // pairing DealConflict sets.
                            if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.LocalToCloud)
                            {
                                 gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                            }
                            else  if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.CloudToLocal)
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                            }
                            else
                            {
                                // No preference is stored, so SyncCore will open the conflict
                                // dialog.
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Conflict;
                            }

                            return true;
                        }

                        //the same pc but it hasn't storage time info in kel, we will ask user to choose the newest file   
                        if (UtilityHelper.DateTimeCompare(gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.kelBindTime) == 0)
                        {
                            if (UtilityHelper.DateTimeCompare(gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.cloudTimeUTC) > 0)
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                                return true;
                            }
                            else if (UtilityHelper.DateTimeCompare(gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.cloudTimeUTC) < 0)
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Download;                                
                                return true;
                            }
                            else
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                                return true;
                            }
                        }
                        else
                        {
                            // Without a bind record, only exactly equal local and cloud times
                            // avoid a conflict.
                            if (gameSave.timeDetail.kelBindTime == null)
                            {                            
                                if (UtilityHelper.DateTimeCompare(gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.cloudTimeUTC) == 0)
                                {
                                    gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                                    return true;
                                }
                                else
                                {
                                    if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.LocalToCloud)
                                    {
                                         gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                                    }
                                    else  if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.CloudToLocal)
                                    {
                                        gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                                    }
                                    else
                                     {
                                        gameSave.syncType = ManageGameAnsyType.ManageGame_Conflict;//状态混乱
                                     }
                                     return true;
                                }                           
                            }

                            // A bind time exists but the local time has moved away from it, so
                            // both sides may have changed.
                            if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.LocalToCloud)
                            {
                                 gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                            }
                            else  if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.CloudToLocal)
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                            }
                            else
                            {
                                gameSave.syncType = ManageGameAnsyType.ManageGame_Conflict;//状态混乱
                            }

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception falls back to Noqueal, so SyncCore transfers nothing;
                // GetSyncDirection does not read the false return.
                Log("GetGameAnsyType exception ... " + ex.Message);
                gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                return false;
            }
        }

        /// <summary>
        /// Decides by hashes and uses the bind MD5 to tell which side changed since the last
        /// transfer. Example: local A, cloud B, bind A means only the cloud changed, giving
        /// Download; local A, cloud B, bind B gives Upload; local A, cloud B, bind C means both
        /// changed, giving the stored preference or a conflict. An empty local hash with an empty
        /// cloud hash gives Noqueal.
        /// </summary>
        private bool GetSyncTypeByFileMD5()
        {
            Log("GetSyncTypeByFileMD5 begain");
            //we don't care localMD5 = -1
            Log("localMD5=" + gameSave.timeDetail.localFileMD5 + "  cloudmd5=" + gameSave.timeDetail.cloudFileMD5 + "  kelBindmd5" + gameSave.timeDetail.kelBindMD5 );
            if (string.IsNullOrEmpty(gameSave.timeDetail.localFileMD5))
            {
                if (string.IsNullOrEmpty(gameSave.timeDetail.cloudFileMD5))
                {
                    gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                }
                else
                {
                    gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(gameSave.timeDetail.cloudFileMD5))
                {
                    gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                }
                else
                {
                    if (gameSave.timeDetail.localFileMD5 == gameSave.timeDetail.cloudFileMD5)
                    {
                        gameSave.syncType = ManageGameAnsyType.ManageGame_None;
                    }
                    else if (gameSave.timeDetail.localFileMD5 == gameSave.timeDetail.kelBindMD5)
                    {
                        gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                    }
                    else if (gameSave.timeDetail.cloudFileMD5 == gameSave.timeDetail.kelBindMD5)
                    {
                        gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                    }
                    else
                    {
                        // Same preference mapping as in GetSyncTypeByModifyTime; with no
                        // preference, SyncCore asks the user.
                        if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.LocalToCloud)
                        {
                             gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                        }
                        else if (gameSave.game.SyncDirectionWhenConfic == SyncGameSaveDirection.CloudToLocal)
                        {
                            gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                        }
                        else
                        {
                            gameSave.syncType = ManageGameAnsyType.ManageGame_Conflict;//状态混乱
                        }

                       
                    }
                }
            }

            Log("GetSyncTypeByFileMD5 Finish");
            return true;
        }

        /// <summary>
        /// Acts on gameSave.syncType. DealConflict resolves a conflict first and rewrites syncType
        /// to Upload or Download, so the branches below pick it up; declining the dialog stops the
        /// run with Result None. Any type not handled here, such as CreateDirError, ends as Error.
        /// </summary>
        private async Task<bool> SyncCore()
        {
            // conflict
            if (gameSave.syncType == ManageGameAnsyType.ManageGame_Conflict)
            {
                if (!await this.DealConflict())
                {
                    Result = GsSyncManagerResults.None;
                    gameSave.game.SyncedSavesTime = null;
                    gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
                    gameSave.game.SyncState = GameSaveSyncState.EndSync;

                    return false;
                }
            }

            // upload
            if (gameSave.syncType == ManageGameAnsyType.ManageGame_Upload)
            {
                return await UploadCore();
            }

            // download
            if (gameSave.syncType == ManageGameAnsyType.ManageGame_Download)
            {
                return await DownloadCore();
                
            }

            //no conficlt
            if (gameSave.syncType == ManageGameAnsyType.ManageGame_None)
            {
                // With a known size the game is shown as fully synced now; with size 0 it is shown
                // as not synced.
                if (gameSave.game.TotalBytes > 0)
                {
                    gameSave.game.IsSyncedRecent = true;
                    gameSave.game.SyncState = GameSaveSyncState.EndSync;
                    gameSave.game.UploadedBytes = gameSave.game.TotalBytes;
                    gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;

                    gameSave.game.SyncedSavesTime = DateTime.Now;
                    Result = GsSyncManagerResults.None;
                }
                else
                {
                    gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
                    gameSave.game.SyncState = GameSaveSyncState.EndSync;
                    gameSave.game.SyncedSavesTime = null;
                    
                }
              
              
                return true;
            }

            gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
            gameSave.game.SyncState = GameSaveSyncState.EndSync;
            gameSave.game.SyncedSavesTime = null;
            Result = GsSyncManagerResults.Error;
            return false;
        }


        /// <summary>
        /// Shows the shared conflict dialog and waits for the answer by polling every 400 ms; the
        /// awaits keep the caller's thread free meanwhile. Returns true with syncType set to the
        /// chosen direction, or false when the user cancels.
        /// </summary>
        private async Task<bool> DealConflict()
        {
            bool? dealResult = null;

            // The locator hands a new view model for each conflict dialog.
            var syncConflictTipVm = ViewModelLocator.SyncSaveGamesConflictTipVM;

            syncConflictTipVm.ConflictGameName = gameSave.game.GameName;
            syncConflictTipVm.CurrentCloudType = syncThirdPartyCloudService.CloudKind;

            // Both times must be non-null here, since .Value throws otherwise. When either is
            // DateTime.MinValue, the times kept by an earlier cancelled dialog are shown instead.
            if (gameSave.timeDetail.modifyTimeUTC.Value.Equals(DateTime.MinValue) || gameSave.timeDetail.cloudTimeUTC.Value.Equals(DateTime.MinValue))
            {
                syncConflictTipVm.LocalGameSaveTimestamp = gameSave.game.ConflicLocalTime;
                syncConflictTipVm.CloudGameSaveTimestamp = gameSave.game.ConflicCloudTime;
            }
            else
            {
                //show UTC timezone's timestamp, not utc
                syncConflictTipVm.LocalGameSaveTimestamp = gameSave.timeDetail.modifyTimeUTC.Value.ToLocalTime();
                syncConflictTipVm.CloudGameSaveTimestamp = gameSave.timeDetail.cloudTimeUTC.Value.ToLocalTime();
            }
            

            // The handler is the only place that sets dealResult, and the loop below ends once it
            // does.
            syncConflictTipVm.ProcessSyncConflict += (s, e) =>
                {
                    if (e.IsCancelSync)
                    {
                        // Cancel makes the next decision ask the user again instead of
                        // reusing a direction.
                        gameSave.game.SyncDirectionWhenConfic = SyncGameSaveDirection.Cancel;

                        // keep the conflict time
                        gameSave.game.ConflicLocalTime = syncConflictTipVm.LocalGameSaveTimestamp;
                        gameSave.game.ConflicCloudTime = syncConflictTipVm.CloudGameSaveTimestamp;

                        ViewModelLocator.MainWindowVM.CloseModalWindow(syncConflictTipVm);

                        // A game that was syncing at top priority is shown with its progress at
                        // the total.
                        if (gameSave.game.PriorityLevel == AnsyPriorityLevel.AnsyLevel_GameRunning)
                        {
                            gameSave.game.UploadedBytes = gameSave.game.TotalBytes;
                        }

                        // we will just stop one thread no matter how
                        gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
                        dealResult = false;                      
                    }
                    else
                    {
                        if (e.SyncDirection.Value == SyncGameSaveDirection.LocalToCloud)
                        {
                            gameSave.game.SyncDirectionWhenConfic = SyncGameSaveDirection.LocalToCloud;
                            //download to override local use cloud version,so that we can get the right md5 compared with cloud
                            gameSave.syncType = ManageGameAnsyType.ManageGame_Download;
                        }
                        else
                        {
                            gameSave.game.SyncDirectionWhenConfic = SyncGameSaveDirection.CloudToLocal;
                            //upload  to override cloud use local version,so that we can get the right md5 compared with cloud
                            gameSave.syncType = ManageGameAnsyType.ManageGame_Upload;
                        }
                        
                        // reset the conflict time
                        gameSave.game.ConflicLocalTime = DateTime.MinValue;
                        gameSave.game.ConflicCloudTime = DateTime.MinValue;

                        // Switch priority to top
                        if (gameSave.game.PriorityLevel < AnsyPriorityLevel.AnsyLevel_High)
                        {
                            gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_High;
                        }

                        ViewModelLocator.MainWindowVM.CloseModalWindow(syncConflictTipVm);
                        dealResult = true;
                    }
                };

            ViewModelLocator.MainWindowVM.ShowModalWindow(syncConflictTipVm);

            // There is no timeout; only the handler's answer ends this loop.
            while (true)
            {
                if (dealResult.HasValue)
                {
                    break;
                }

                await Task.Delay(400);
            }

            return dealResult.Value;
        }

        /// <summary>
        /// Checks cloud space, prepares a temp upload directory, then runs InnerUpload with
        /// retries. Result becomes NotEnoughSpace or Error from CheckUploadSpace, Error when the
        /// directory or the upload fails, and Succeed on success. The closing lines reset the
        /// display state, and priority stays as Cancel left it while a cancel is in progress.
        /// </summary>
        private async Task<bool> UploadCore()
        {
            bool uploadResult = true;

            if (!await CheckUploadSpace())
            {
                uploadResult = false;
            }
            else
            {
                gameSave.tempDirectory = await GameSaveDirectoryService.CreateUploadDirectoryAsync(gameSave);
                if (string.IsNullOrEmpty(this.gameSave.tempDirectory))
                {
                    this.gameSave.syncType = ManageGameAnsyType.ManageGame_CreateDirError;
                    this.Log("Create upload directory error!");
                    uploadResult = false;
                }


                if (uploadResult)
                {
                    // Last cancel check before the transfer; returning here skips the state reset
                    // at the end.
                    if (State == GsSyncManagerStates.Cancelling)
                    {
                        return false;
                    }

                    // Progress restarts at 0 and OnSyncProgressChanged fills it in during the
                    // transfer.
                    gameSave.game.UploadedBytes = 0;
                    gameSave.game.SyncState = GameSaveSyncState.Syncing;
                    gameSave.game.SyncedSavesTime = null;

                    if (await DoProcess(InnerUpload))
                    {
                        uploadResult = true;
                    }
                    else
                    {
                        uploadResult = false;
                    }
                }

                if (uploadResult)
                {
                    Result = GsSyncManagerResults.Succeed;
                }
                else
                {
                    Result = GsSyncManagerResults.Error;
                }

            }

            if (State != GsSyncManagerStates.Cancelling)
            {
                gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
            }
            gameSave.game.SyncState = GameSaveSyncState.EndSync;

            if (!uploadResult)
            {
                gameSave.game.SyncedSavesTime = null;
            }

            return uploadResult;
        }

        /// <summary>
        /// One upload attempt for DoProcess: sends the temp directory to the game's cloud folder,
        /// with OnSyncProgressChanged attached only while the call runs. On success the local time
        /// and MD5 become the new bind record, and the xml in the temp directory is copied to the
        /// local xml folder, so the next comparison sees local, cloud and bind as matching. The
        /// temp directory is deleted at the end whatever the outcome.
        /// </summary>
        private async Task<bool> InnerUpload()
        {
            bool uploadResult = true;
            this.syncThirdPartyCloudService.SetHttpSendProgress(this.OnSyncProgressChanged);
            var result = await this.syncThirdPartyCloudService.UploadDirectoryAsync(this.syncThirdPartyCloudService.GetCloudBaseDirectory()  + gameSave.game.ConverterName, gameSave.tempDirectory);
            this.syncThirdPartyCloudService.RemoveHttpSendProgress(this.OnSyncProgressChanged);

            if (result != null && result.CustomErrorCode == CustomErrorCodeEnum.SUCCESS)
            {
                // Clearing the conflict preference means a future conflict asks the user again.
                gameSave.game.SyncDirectionWhenConfic = null;
                gameSave.game.SyncedSavesTime = DateTime.Now;
                gameSave.game.IsSyncedRecent = true;
                gameSave.game.KelBindTime = gameSave.timeDetail.modifyTimeUTC;
                gameSave.game.FileLastModifyTimeUTC = gameSave.timeDetail.modifyTimeUTC;
                GameSaveDirectoryService.SaveKelBindTime(ConstantResource.CurrentUserAccount, gameSave.game.GameName, gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.localFileMD5);
                await GameSaveDirectoryService.CopyFileAsync(gameSave.tempDirectory + "\\" + gameSave.game.ConverterName + ".xml",
                    ConstantResource.GameSaveXmlDirectory + gameSave.game.ConverterName + "\\" + gameSave.game.ConverterName + ".xml", true);
            }
            else if (result != null && result.CustomErrorCode == CustomErrorCodeEnum.CLOUD_CANCEL)
            {
                await this.syncThirdPartyCloudService.DeleteFileAsync(this.syncThirdPartyCloudService.GetCloudBaseDirectory()  + gameSave.game.ConverterName);
                uploadResult = false;
            }
            else
            {
                // upload failed, delete the upload directory.
                await this.syncThirdPartyCloudService.DeleteFileAsync(this.syncThirdPartyCloudService.GetCloudBaseDirectory() + gameSave.game.ConverterName);
                uploadResult = false;
            }

            await GameSaveDirectoryService.DeleteDirectoryAsync(gameSave.tempDirectory);
            return uploadResult;
        }

        /// <summary>
        /// Prepares a temp directory with the same helper upload uses, which is why its failure is
        /// logged as an upload directory error, then runs InnerDownload with retries. Result is set
        /// to Succeed only on success, and the display state is reset at the end as in UploadCore.
        /// </summary>
        private async Task<bool> DownloadCore()
        {

            bool downloadResult = true;

            gameSave.tempDirectory = await GameSaveDirectoryService.CreateUploadDirectoryAsync(gameSave);
            if (string.IsNullOrEmpty(gameSave.tempDirectory))
            {
                this.gameSave.syncType = ManageGameAnsyType.ManageGame_CreateDirError;
                this.Log("Create upload directory error!");
                downloadResult = false;
            }

            if (downloadResult)
            {
                if (State == GsSyncManagerStates.Cancelling)
                {
                    return false;
                }

                // When no size is known yet, the size from the cloud xml is used so progress has a
                // total before the first progress event arrives.
                if (gameSave.game.TotalBytes == 0)
                {
                    gameSave.game.TotalBytes = gameSave.timeDetail.totalBytes;
                }
                gameSave.game.UploadedBytes = 0;
                gameSave.game.SyncState = GameSaveSyncState.Syncing;

                await GameSaveDirectoryService.DeleteDirectoryAsync(gameSave.tempDirectory);

                if (await DoProcess(InnerDownload))
                {
                    downloadResult = true;
                }
                else
                {
                    downloadResult = false;
                }
            }

            if (downloadResult)
            {
                Result = GsSyncManagerResults.Succeed;
            }

            if (!downloadResult)
            {
                gameSave.game.SyncedSavesTime = null;
            }

            gameSave.game.SyncState = GameSaveSyncState.EndSync;

            if (State != GsSyncManagerStates.Cancelling)
            {
                gameSave.game.PriorityLevel = AnsyPriorityLevel.AnsyLevel_Low;
            }
     
            return downloadResult;
        }

        /// <summary>
        /// One download attempt: fetches ConverterName.zip from the game's cloud folder into the
        /// temp directory, then CoverGameSavesDirectoryAsync writes the local saves from it. On
        /// success the cloud MD5 becomes the bind MD5, so on the next run a local MD5 that now
        /// equals the cloud's gives Noqueal. The xml is copied to the local xml folder as after an
        /// upload.
        /// </summary>
        private async Task<bool> InnerDownload()
        {
            bool downloadResult = true;

            string cloudZipPath = syncThirdPartyCloudService.GetCloudBaseDirectory() + gameSave.game.ConverterName + "/" + gameSave.game.ConverterName + ".zip";
            string localZipPath = gameSave.tempDirectory + "/" + gameSave.game.ConverterName + ".zip";


            this.syncThirdPartyCloudService.SetHttpSendProgress(this.OnSyncProgressChanged);
            var result = await this.syncThirdPartyCloudService.DownloadFileAsync(cloudZipPath, gameSave.tempDirectory);
            this.syncThirdPartyCloudService.RemoveHttpSendProgress(this.OnSyncProgressChanged);
            if (result != null && result.CustomErrorCode == CustomErrorCodeEnum.SUCCESS)
            {
                Messenger.Default.Send(new NotificationMessage<CoverGameSavesNotifyMesssage>(new CoverGameSavesNotifyMesssage(CoverGameSavesNotifyMesssage.CoverState.Beginning)));
                bool success = await GameSaveDirectoryService.CoverGameSavesDirectoryAsync(gameSave.game, gameSave.tempDirectory);
                Messenger.Default.Send(new NotificationMessage<CoverGameSavesNotifyMesssage>(new CoverGameSavesNotifyMesssage(CoverGameSavesNotifyMesssage.CoverState.Ended)));
                if (success)
                {
                    gameSave.game.SyncDirectionWhenConfic = null;
                    gameSave.game.SyncedSavesTime = DateTime.Now;
                    gameSave.game.IsSyncedRecent = true;
                    gameSave.game.KelBindTime = gameSave.timeDetail.modifyTimeUTC;
                    gameSave.game.FileLastModifyTimeUTC = gameSave.timeDetail.modifyTimeUTC;
                    GameSaveDirectoryService.SaveKelBindTime(ConstantResource.CurrentUserAccount, gameSave.game.GameName, gameSave.timeDetail.modifyTimeUTC, gameSave.timeDetail.cloudFileMD5);
                    await GameSaveDirectoryService.CopyFileAsync(gameSave.tempDirectory + "\\" + gameSave.game.ConverterName + ".xml",
                   ConstantResource.GameSaveXmlDirectory + gameSave.game.ConverterName + "\\" + gameSave.game.ConverterName + ".xml", true);
                }
                else
                {
                    gameSave.game.SyncedSavesTime = null;
                    Result = GsSyncManagerResults.NotEnoughSpace;
                    downloadResult = false;
                }
            }
            else
            {
                gameSave.game.SyncedSavesTime = null;
                Result = GsSyncManagerResults.Error;
                downloadResult = false;
            }
            return downloadResult;
        }

        /// <summary>
        /// Retryable step for CheckUploadSpace: caches the account's used and total space, and
        /// leaves the old values in place on failure.
        /// </summary>
        private async Task<bool> GetCloudSpaceInfo()
        {
            var accountRes = await this.syncThirdPartyCloudService.GetAccountInfoAsync();
            if (accountRes != null && accountRes.CustomErrorCode == CustomErrorCodeEnum.SUCCESS)
            {
                this.CloudUsedSize = accountRes.UsedSpace;
                this.CloudTotalSize = accountRes.TotalSpace;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the size of the save path with the free cloud space. Example: total 10,000 MB
        /// and used 9,500 MB leave 500 MB free, so a 600 MB save sets IsNotEnoughSpace and Result
        /// NotEnoughSpace, while a 400 MB save passes. Only GameSavesPath is measured. If the space
        /// query fails after all retries, Result is Error.
        /// </summary>
        private async Task<bool> CheckUploadSpace()
        {
            if (await DoProcess(GetCloudSpaceInfo))
            {
                var gameSaveSize = await GameSaveDirectoryService.GetDirectoryCollectionSizeAsync(gameSave.game.GameSavesPath, null);
                if (gameSaveSize > (CloudTotalSize - CloudUsedSize))
                {
                    this.gameSave.game.IsNotEnoughSpace = true;
                    this.Result = GsSyncManagerResults.NotEnoughSpace;
                    this.Log("upload:cloud space not enough: {0}", gameSave.game.GameName);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                Result = GsSyncManagerResults.Error;
                return false;
            }
        }

        /// <summary>
        /// Formats only when args are given, so a message with literal braces and no args is logged
        /// as it is. Any error in formatting or printing is swallowed, so logging cannot break a
        /// sync. Example: Log("space: {0}", name) logs "space: " followed by the name, after a
        /// date, a time and the class tag.
        /// </summary>
        private void Log(string message, params object[] args)
        {
            try
            {
                string logWork = string.Empty;
                if (args.Length > 0)
                {
                    logWork = string.Format(message, args);
                }
                else
                {
                    logWork = message;
                }

                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaveSyncManager]" + "  " + logWork);
            }
            catch
            { }
        }

        /// <summary>
        /// Copies transfer progress onto the game for the UI and caps the transferred count at the
        /// total: 1,200 of 1,000 bytes shows as 1,000 of 1,000. It serves both directions, so
        /// UploadedBytes also counts downloaded bytes.
        /// </summary>
        private void OnSyncProgressChanged(object sender, Ixtelin.CloudDrive.InterfaceDefine.HttpSendProgressEventArgs e)
        {
            if (gameSave != null && gameSave.game != null)
            {
                if (e.TransferredBytes >= e.TotalBytes)
                {
                    gameSave.game.UploadedBytes = e.TotalBytes;
                    gameSave.game.TotalBytes = e.TotalBytes;
                }
                else
                {
                    gameSave.game.UploadedBytes = e.TransferredBytes;
                    gameSave.game.TotalBytes = e.TotalBytes;
                }
            }

        }
    }
}
