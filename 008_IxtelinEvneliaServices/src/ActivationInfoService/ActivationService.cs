/*
 * Tracks whether the signed-in user holds a Pro license and passes changes on to callers.
 * ActivationService is a thin facade: its methods forward to one static ActivationHelper or to
 * ProMessageService, and it re-raises their events as its own. The helper checks the license
 * online through the license client. When the online check reaches no decision, it reads two
 * locally saved copies of the last result, and it writes the outcome back to both files.
 * SetUserName should run before Verify, because the local files are read and written only through
 * the per-user manager it creates. A temporary Pro flag can make callers see a Pro state while the
 * real state is not Pro.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;

using VerificationInfoManager;
using Ixtelin.Evnelia.Model;
using Ixtelin.License;
using Ixtelin.Storage;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Emily.Common;
using ComponentsDiagnoser;

namespace Ixtelin.Evnelia.Services.ActivationInfoService
{
    /// <summary>
    /// Many instances can exist, but they all share the one ActivationHelper, so license state is
    /// process-wide; each instance only adds its own relays for the helper's events.
    /// </summary>
    public class ActivationService : IActivationInfoService, IActivationOperationService
    {
        public event EventHandler OnProStatusChanged;
        public event EventHandler OnProFunctionOcuppy;

        /// <summary>
        /// Removing the handler before adding it stops this instance from being registered twice.
        /// The removal affects only the delegate bound to this instance, so other ActivationService
        /// objects keep their own subscriptions.
        /// </summary>
        public ActivationService()
        {
            //注意 GameBooster 应用进程仅有一个 需要注意不要反复创建并注册state change event
            ActivationHelper.Instance.OnProStatusChanged -= Instance_OnProStatusChanged;
            ActivationHelper.Instance.OnProStatusChanged += Instance_OnProStatusChanged;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the event relay is in place before the user
        /// change resets the shared helper's state.
        /// </summary>
        public ActivationService(string username):this()
        {
            ActivationHelper.Instance.SetUserName(username);
        }

        /// <summary>
        /// Detaches this instance from the static helper; without this the helper's event keeps a
        /// reference to the service and keeps invoking it.
        /// </summary>
        public void Dispose()
        {
            ActivationHelper.Instance.OnProStatusChanged -= Instance_OnProStatusChanged;
        }

        /// <summary>
        /// Returns either the real or the temporary record, as chosen by the helper's
        /// ActivationData getter; callers get the shared object, not a snapshot.
        /// </summary>
        public ActivationData GetActivationInfo()
        {
            return ActivationHelper.Instance.ActivationData;

        }

        public async Task Verify()
        {
            await ActivationHelper.Instance.Verify();
        }

        public async Task<bool> Active(string key)
        {
            return await ActivationHelper.Instance.Active(key);
        }

        /// <summary>
        /// The handler is attached before UseProFunction is awaited, so events raised during that
        /// call are already relayed; removing it first avoids a duplicate subscription on repeated
        /// calls.
        /// </summary>
        public async Task OcuppyProFuncion()
        {
            ProMessageService.Instance.OnProFunctionOcuppy -= Instance_OnProFunctionOcuppy;
            ProMessageService.Instance.OnProFunctionOcuppy += Instance_OnProFunctionOcuppy;
            await ProMessageService.Instance.UseProFunction();
        }

        /// <summary>
        /// Unsubscribes before StopUseProFunction, so events raised while stopping are not relayed
        /// by this instance.
        /// </summary>
        public async Task ReleaseProFunction()
        {
            ProMessageService.Instance.OnProFunctionOcuppy -= Instance_OnProFunctionOcuppy;
            await ProMessageService.Instance.StopUseProFunction();
        }

        public void SetTempProStatus(bool isPro)
        {
            ActivationHelper.Instance.SetTempPro(isPro);
        }

        /// <summary>
        /// Passes on the helper's original sender, which is the helper itself or the string "1"
        /// when the change came from SetTempPro, and always sends null event args.
        /// </summary>
        private void Instance_OnProStatusChanged(object sender, EventArgs e)
        {
            if (OnProStatusChanged != null)
            {
                OnProStatusChanged(sender, null);
            }
        }

        private void Instance_OnProFunctionOcuppy(object sender, EventArgs e)
        {
            if (OnProFunctionOcuppy != null)
            {
                OnProFunctionOcuppy(sender, null);
            }
        }

        /// <summary>
        /// Holds all license state as a singleton created eagerly by the static field initializer;
        /// every public entry point of the outer service acts on this one object.
        /// </summary>
        private class ActivationHelper
        {
            private static ActivationHelper instance = new ActivationHelper();
            public static ActivationHelper Instance
	        {
		         get { return ActivationHelper.instance; }
	        }

            /// <summary>
            /// Set to true at the end of Verify and cleared when the user changes.
            /// </summary>
            private bool isVerify = false;
            /// <summary>
            /// When true and the real record is not Pro, readers of ActivationData get
            /// tempActivationData instead.
            /// </summary>
            private bool isTempPro = false;
            public event EventHandler OnProStatusChanged;

            private string userName;
            /// <summary>
            /// Returns the real record if no temporary Pro is requested or if the real record
            /// already shows Pro. Example: isTempPro true and activationData.IsPro false gives
            /// tempActivationData (IsPro true, IsTemporaryState true).
            /// </summary>
            public ActivationData ActivationData {
                get
                {
                    if(!isTempPro || activationData.IsPro)//如果非临时Pro或者已经是Pro了,就用该状态
                    {
                        return activationData;
                    }
                    else
                    {
                        return tempActivationData;
                    }
                }  }
            /// <summary>
            /// Mutable record shared with callers through ActivationData; Active, Verify and the
            /// exception analysers change its IsPro, IsProSuspended and Error fields in place.
            /// </summary>
            private ActivationData activationData;
            /// <summary>
            /// Fixed Pro record marked as temporary; nothing after the constructor changes it.
            /// </summary>
            private ActivationData tempActivationData;
            /// <summary>
            /// Latest license details from the server, the local files or the Disable/Suspend
            /// helpers; UpdateActivationData turns it into activationData, and UpdateLocalInfo
            /// saves it.
            /// </summary>
            private ActivationInfo activationInfo;
            /// <summary>
            /// Created per user in SetUserName; while it is null, local reading in VerifyLocal and
            /// saving in UpdateLocalInfo are both skipped.
            /// </summary>
            private VerificationInfoManager<ActivationInfo> verifyManager;
            /// <summary>
            /// Primary and backup file locations; the same data is written to both, and a local
            /// read succeeds only when both copies match.
            /// </summary>
            string verificationFilePath;
            string _verificationFilePath;

            /// <summary>
            /// Builds the client on first access; it stays null while no user is logged in, and
            /// callers check for that.
            /// </summary>
            public IxtelinLicenseClient LicenseService
            {
                get
                {
                    if (licenseService == null)
                    {
                        InitService();
                    }
                    return licenseService;
                }
            }
            IxtelinLicenseClient licenseService;


            /// <summary>
            /// Private so the static field is the only instance; the real record starts as non-Pro
            /// with no error.
            /// </summary>
            private ActivationHelper()
            {
                this.verificationFilePath = ConstantResource.VerificationFilePath;
                this._verificationFilePath = ConstantResource._VerificationFilePath;

                activationData = new ActivationData()
                {
                    IsPro = false,
                    Error = ActivationErrors.None,
                    IsProSuspended = false,
                    IsTemporaryState = false
                };
                tempActivationData = new ActivationData()
                {
                    IsPro = true,
                    Error = ActivationErrors.None,
                    IsProSuspended = false,
                    IsTemporaryState = true
                };
            }

            /// <summary>
            /// Resets state only when the name differs from the stored one or none is stored, so
            /// calling it again with the same name keeps the current verification state. The
            /// replacement record leaves IsTemporaryState at its default; activationInfo is not
            /// cleared here.
            /// </summary>
            public void SetUserName(string userName)
            {
                if (string.IsNullOrEmpty(this.userName) || (!this.userName.Equals(userName)))
                {
                    this.isVerify = false;
                    this.userName = userName;
                    verifyManager = new VerificationInfoManager<ActivationInfo>(userName);
                    activationData = new ActivationData()
                    {
                        IsPro = false,
                        Error = ActivationErrors.None,
                        IsProSuspended = false,
                    };
                    PrintLog("Set User:" + userName);
                }
            }


            /// <summary>
            /// The online result decides when it returns true, either from a valid license or from
            /// a business error that was already applied. Otherwise the local files decide.
            /// Listeners are notified either way, and the result is then saved to both files.
            /// </summary>
            public async Task Verify()
            {
                // Rebuilds the client so the current user's ID and token are used, even if a
                // client for an earlier user exists.
                InitService();
                bool isSuccess = await VerifyOnLine();
                if (!isSuccess)
                {
                    VerifyLocal();
                }

                if (OnProStatusChanged != null)
                {
                    OnProStatusChanged(this, null);
                }

                UpdateLocalInfo();
                //注意：在这里检测一次，是给灰度用户的。
		        //在验证为Pro后，直接检测如果不存在x264，再尝试强制安装一次，用户本身未登入Razer，所以客户端不知道是不是Pro用户，这儿不用处理。
                if (activationData.IsPro)
                {
                    // These checks run only when the refreshed real record shows Pro; the
                    // arguments are passed through unchanged to the diagnoser.
                    ComponentsDiagnoseManager.Instance.DiagnoseX264_64(null, null, true);
                    ComponentsDiagnoseManager.Instance.DiagnoseX264_32(null, null, true);
                }
                isVerify = true;
            }

            /// <summary>
            /// Registers a key and reports success. Error is reset first so that only failures from
            /// this call are left in activationData.Error.
            /// </summary>
            public async Task<bool> Active(string key)
            {
                InitService();
                bool activeReuslt = false;
                activationData.Error = ActivationErrors.None;
                // The getter calls InitService again if needed; a null client here means no user
                // is logged in, and that is reported as a system error.
                if (LicenseService == null)
                {
                    activationData.Error = ActivationErrors.System;
                    return false;
                }
                try
                {
                    var data = await LicenseService.RegisterAsync(key);
                    if (null != data)
                    {
                        ActivationInfo info = new ActivationInfo();
                        info.ServerActivationTime = data.Data.RegisterTime;
                        info.ServerExpireTime = data.Data.ExpireTime;

                        // Counts the license as lifetime when the expire time is earlier than the
                        // register time and falls in the year the condition tests; any other pair
                        // is treated as a limited term.
                        if (!(info.ServerExpireTime < info.ServerActivationTime && info.ServerExpireTime.Year == 1970))
                        {
                            DateTime serverTime = data.Time;
                            // Days are counted from the server's own time, not the local clock,
                            // and rounded up. Example: expiry 10.2 days after server time gives
                            // SumValidityDays 11.
                            info.SumValidityDays = (int)Math.Ceiling((info.ServerExpireTime - serverTime).TotalDays);
                            DateTime currentCheckTime = DateTime.Now;
                            info.CheckTime = DateTime.Now;
                            info.LastVerifyTime = DateTime.Now;
                        }
                        else
                        {   //终身版检测点
                            info.IsLifeTime = true;
                        }
                        activationInfo = info;
                        activeReuslt = true;
                    }
                    else
                    {
                        activationData.Error = ActivationErrors.System;
                        PrintLog("Active error : null result");
                    }
                }
                catch (IxtelinLicenseRequestException ex)
                {
                    // Returns true only for result codes the analyser does not list;
                    // activationInfo is then left as it was before this call.
                    activeReuslt = AnalyseActiveException(ex);
                }
                catch (Exception ex)
                {
                    // Network or other failures return at once, so no event is raised and nothing
                    // is saved.
                    PrintLog("Active http error : "+ex.Message + ex.StackTrace);
                    activationData.Error = ActivationErrors.Http;
                    return false;
                }

                if (activeReuslt)
                {
                    // Listeners are notified only after activationData has been rebuilt from the
                    // new activationInfo.
                    UpdateActivationData();

                    if (OnProStatusChanged != null)
                    {
                        OnProStatusChanged(this, null);
                    }
                }
                else if (activationInfo != null && activationInfo.IsLicenseSuspended)//如果授权证书已被挂起，即使出现其它错误，仍然需要更新pro授权状态为被挂起
                {
                    if (OnProStatusChanged != null)
                    {
                        OnProStatusChanged(this, null);
                    }
                }
                // Runs for success and for handled license errors, so a suspended result is also
                // written to both local files.
                UpdateLocalInfo();
                return activeReuslt;
            }

            /// <summary>
            /// Ignores repeated values, and also ignores the request while the real record is Pro
            /// and not suspended. A suspended Pro state can still switch to or from the temporary
            /// view.
            /// </summary>
            public void SetTempPro(bool isTempPro)
            {
                if(this.isTempPro == isTempPro)
                {//状态相同，不需要处理
                    return;
                }

                if(activationData.IsPro && !this.ActivationData.IsProSuspended)
                {//如果已经是Pro了而且不是被挂起的（等于被挂起的状态下也可以继续变化）
                    return;
                }

                this.isTempPro = isTempPro;

                //触发状态变化事件，以便可能将当前状态切换为临时状态或者暂定状态
                if (OnProStatusChanged != null)
                {
                    // The string "1" is the sender that outer listeners receive for
                    // temporary-state changes, unlike the helper instance sent by Verify and
                    // Active.
                    OnProStatusChanged("1", null);
                }
            }

            #region private 

            /// <summary>
            /// A true result means the state is settled, either from a server license or from a
            /// business error already applied by AnalyseVerifyException; false sends Verify to the
            /// local files.
            /// </summary>
            private async Task<bool> VerifyOnLine()
            {
                if (LicenseService == null)
                {
                    return false;
                }
                try
                {
                    // The license is looked up for this machine's ID, so the server answer is tied
                    // to the machine as well as the user.
                    var data = await LicenseService.GetCurrentLicenseAsync(Ixtelin.Emily.Common.SystemInfo.GetMachineID());
                    if (null != data)
                    {
                        ActivationInfo info = new ActivationInfo();
                        info.ServerActivationTime = data.Data.RegisterTime;
                        info.ServerExpireTime = data.Data.ExpireTime;

                        // The same lifetime and day-count rules as in Active are used, so both
                        // paths store comparable ActivationInfo values.
                        if (!(info.ServerExpireTime < info.ServerActivationTime && info.ServerExpireTime.Year == 1970))
                        {
                            DateTime serverTime = data.Time;
                            info.SumValidityDays = (int)Math.Ceiling((info.ServerExpireTime - serverTime).TotalDays);
                            DateTime currentCheckTime = DateTime.Now;
                            info.CheckTime = DateTime.Now;
                            info.LastVerifyTime = DateTime.Now;

                        }
                        else
                        {   //终身版检测点
                            info.IsLifeTime = true;
                        }
                        activationInfo = info;
                        UpdateActivationData();
                        return true;
                    }
                    else
                    {
                        PrintLog( "VerifyOnLine error : null result");
                    }
                }
                catch (IxtelinLicenseRequestException ex)
                {
                    return AnalyseVerifyException(ex);
                }
                catch (Exception ex)
                {
                    PrintLog("VerifyOnLine http error : "+ ex.Message + ex.StackTrace);
                }
                return false;
            }

            /// <summary>
            /// 处理校验异常
            /// </summary>
            /// <param name="ex">抛出的异常</param>
            /// <returns>否需要读取本地校验，其他系统异常无需处理</returns>
            private bool AnalyseVerifyException(IxtelinLicenseRequestException ex)
            {
                // Maps the server's error to an action. Result codes -41 and 5 suspend Pro, codes
                // -2, -5, -4, 2 and 3 disable it, and all of these return true. Code -7, system
                // errors and HTTP failures return false, which sends Verify to the local files.
                var config = Properties.Settings.Default;
                var user = Singleton<MainStorage>.Instance.CurrentUser;
                if (ex.HttpStatusCode == HttpStatusCode.OK)//HTTP请求成功
                {
                    if (ex.ErrorNumber >= 0)//业务逻辑执行成功
                    {
                        PrintLog("VerifyOnLine error : " +
                                " ResultCode:" + ex.ResultCode +
                                " appID:" + config.LicenseVerifyAppID
                                );
                        switch (ex.ResultCode)
                        {
                            case -41://授权已暂停
                                this.SuspendedPro();
                                return true;
                            case -2://指定的应用程序覆盖的用户标识不存在
                            case -5://服务代码不存在
                            case -4://服务不存在
                                this.DisablePro();
                                return true;
                            case -7://指定用户没有权限
                                return false;
                            case 2://用户未激活授权
                            case 3://已超过最大激活次数
                                this.DisablePro();
                                return true;
                            case 5://已过期
                                this.SuspendedPro();
                                return true;
                            // Unlisted result codes also count as settled, but activationInfo and
                            // activationData are left unchanged.
                            default:
                                return true;
                        }
                    }
                    else//发生系统异常
                    {
                        // Logs the user's server ID and the license settings so the failing
                        // request can be matched; the user object is read here without a null
                        // check.
                        PrintLog("VerifyOnLine system error : " +
                                 " error Code:" + ex.ErrorCode +
                                  " uuid :" + user.ServerID +
                                  " service code: " + config.LicenseVerifyServiceCode +
                                  " appID:" + config.LicenseVerifyAppID +
                                  " server :" + config.LicenseVerifyServer
                                  );
                        return false;
                    }
                }
                else//发生网络异常
                {
                    PrintLog("VerifyOnLine error : http error");
                    return false;
                }
            }


            /// <summary>
            /// 处理校验异常
            /// </summary>
            /// <param name="ex">抛出的异常</param>
            /// <returns>否需要读取本地校验，其他系统异常无需处理</returns>
            private bool AnalyseActiveException(IxtelinLicenseRequestException ex)
            {
                // Translates activation failures into activationData.Error. Every listed code
                // returns false; only unlisted codes return true, which Active treats as success.
                var config = Properties.Settings.Default;
                var user = Singleton<MainStorage>.Instance.CurrentUser;
                if (ex.HttpStatusCode == HttpStatusCode.OK)//HTTP请求成功
                {
                    if (ex.ErrorNumber >= 0)//业务逻辑执行成功
                    {
                        PrintLog("Active error : " +
                               " ResultCode:" + ex.ResultCode +
                               " appID:" + config.LicenseVerifyAppID
                               );
                        switch (ex.ResultCode)
                        {
                            case -52://证书找不到此机器
                                activationData.Error = ActivationErrors.MachineNotFound;
                                return false;
                            case -51://使用的证书不是正确的key
                                activationData.Error = ActivationErrors.WrongKey;
                                return false;
                            case -21://licenseHistory未初始化
                                activationData.Error = ActivationErrors.NotInitialized;
                                return false;
                            case -24://当前授权不存在
                                activationData.Error = ActivationErrors.UsedKey;
                                return false;
                            case -7://指定用户没有权限
                            case -5://服务代码不存在
                            case -1://服务处理内部错误
                                activationData.Error = ActivationErrors.System;
                                return false;
                            case -6://超过最大许可数量
                            case -3://应用程序不存在
                                activationData.Error = ActivationErrors.UsedKey;
                                return false;
                            case -2://指定的应用程序覆盖的用户标识不存在
                                activationData.Error = ActivationErrors.UserNotFound;
                                return false;
                            // Besides the error code, an expired license is recorded as suspended,
                            // so Active's suspended branch notifies listeners.
                            case 5://已过期
                                activationData.Error = ActivationErrors.UserNotFound;
                                this.SuspendedPro();
                                return false;
                            default:
                                return true;
                        }
                    }
                    else//发生系统异常
                    {
                        activationData.Error = ActivationErrors.System;
                        PrintLog("Active system error : " +
                                 " error Code:" + ex.ErrorCode +
                                  " uuid :" + user.ServerID +
                                  " service code: " + config.LicenseVerifyServiceCode +
                                  " appID:" + config.LicenseVerifyAppID +
                                  " server :" + config.LicenseVerifyServer
                                  );
                        return false;
                    }
                }
                else//发生网络异常
                {
                    PrintLog("Active error : http error");
                    activationData.Error = ActivationErrors.Http;
                    return false;
                }
            }

            /// <summary>
            /// Replaces the license info with zero days, not lifetime and not suspended, so
            /// UpdateActivationData sets IsPro and IsProSuspended to false; server times keep their
            /// defaults.
            /// </summary>
            private void DisablePro()
            {
                DateTime currentCheckTime = DateTime.Now;
                ActivationInfo info = new ActivationInfo();
                info.SumValidityDays = 0;
                info.CheckTime = DateTime.Now;
                info.LastVerifyTime = DateTime.Now;
                info.IsLifeTime = false;
                info.IsLicenseSuspended = false;
                activationInfo = info;
                UpdateActivationData();
            }


            /// <summary>
            /// Same as DisablePro except that IsLicenseSuspended is true, so the record shows
            /// suspended while IsPro becomes false.
            /// </summary>
            private void SuspendedPro()
            {
                DateTime currentCheckTime = DateTime.Now;
                ActivationInfo info = new ActivationInfo();
                info.SumValidityDays = 0;
                info.CheckTime = DateTime.Now;
                info.LastVerifyTime = DateTime.Now;
                info.IsLifeTime = false;
                info.IsLicenseSuspended = true;
                activationInfo = info;
                UpdateActivationData();
            }

            /// <summary>
            /// Does nothing when no user manager exists or the two local copies cannot be read or
            /// do not match; activationData then keeps its previous values.
            /// </summary>
            private void VerifyLocal()
            {
                if (verifyManager != null)
                {
                    activationInfo = GetLocalInfo();
                    if (activationInfo != null)
                    {
                        // Lifetime licenses skip the day recount; limited ones are recounted
                        // first, so days used since the last run are subtracted before IsPro is
                        // decided.
                        if (activationInfo.SumValidityDays > 0 || activationInfo.IsLifeTime)
                        {
                            if(!activationInfo.IsLifeTime)
                            {
                                CheckVerifyInfo();
                            }
                            UpdateActivationData();
                            return;
                        }
                        else
                        {
                            // An exhausted local license is dropped, so UpdateLocalInfo afterwards
                            // has nothing to save and the files keep their old content.
                            activationData.IsPro = false;
                            activationInfo = null;
                        }
                    }
                }
            }

            /// <summary>
            /// IsProSuspended is copied first, then IsPro follows the day count. Example:
            /// SumValidityDays 30 gives IsPro true, ActivePeriod 30 days and ExpiredDate 30 days
            /// from the current local time; a lifetime license with 0 days is Pro with a zero
            /// period.
            /// </summary>
            private void UpdateActivationData()
            {
                if (activationInfo != null)
                {
                    activationData.IsProSuspended = activationInfo.IsLicenseSuspended;
                }

                if (activationInfo != null)
                {
                    if (activationInfo.SumValidityDays > 0 || activationInfo.IsLifeTime)
                    {
                        activationData.IsPro = true;
                        activationData.ActivePeriod = new TimeSpan(activationInfo.SumValidityDays, 0, 0, 0);
                        activationData.ExpiredDate = DateTime.Now.AddDays(activationInfo.SumValidityDays);
                    }
                    else
                    {
                        activationData.IsPro = false;
                    }
                    return;
                }
                activationData.IsPro = false;
            }

            /// <summary>
            /// Moves CheckTime forward to the time from GetCheckTimeFromLog. If that time is older
            /// than the stored CheckTime, or the local clock is behind it, Punish is called
            /// instead, and only a log entry is written.
            /// </summary>
            private void CheckVerifyInfo()
            {
                if (activationInfo != null)
                {
                    DateTime? firstLogTime = GetCheckTimeFromLog();
                    if (firstLogTime != null)
                    {
                        if (firstLogTime.Value >= activationInfo.CheckTime)
                        {
                            activationInfo.CheckTime = firstLogTime.Value;
                            DateTime currentCheckTime = DateTime.Now;
                            if (currentCheckTime >= activationInfo.CheckTime)
                            {
                                activationInfo.CheckTime = currentCheckTime;
                                // Only whole days since the last verification count. Example:
                                // LastVerifyTime 3.7 days ago gives dayDiff 3, and SumValidityDays
                                // 2 becomes max(2 - 3, 0) = 0.
                                int dayDiff = (int)(currentCheckTime - activationInfo.LastVerifyTime).TotalDays;
                                if (dayDiff > 0)
                                {
                                    activationInfo.SumValidityDays = (activationInfo.SumValidityDays - dayDiff >= 0) ? activationInfo.SumValidityDays - dayDiff : 0;
                                }
                                // Advancing LastVerifyTime keeps the same days from being
                                // subtracted again on the next local check.
                                activationInfo.LastVerifyTime = currentCheckTime;
                            }
                            else
                            {
                                Punish(currentCheckTime);
                            }
                        }
                        else
                        {
                            Punish(firstLogTime.Value);
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the stored check time and the compared time to the log; the license data is
            /// not changed.
            /// </summary>
            private void Punish(DateTime currentCheckTime)
            {
                if (activationInfo != null)
                {
                    PrintLog("Activation Check Punish  LastCheckTime:" + activationInfo.CheckTime.ToString("yyyy,MM,ss,HH:mm:ss") + "   CurrentCheckTime:" + currentCheckTime.ToString("yyyy,MM,ss,HH:mm:ss"));
                }
            }

            /// <summary>
            /// Uses the later of the System and Security log times by calendar date; on the same
            /// date the Security time wins. If the local clock is later than that time, the clock
            /// value is returned instead.
            /// </summary>
            private DateTime? GetCheckTimeFromLog()
            {
                DateTime? sTime = GetCheckTimeFromLog("System");
                DateTime? wTime = GetCheckTimeFromLog("Security");

                DateTime? lastCheckTime = null;
                if (sTime != null && wTime != null)
                {
                    lastCheckTime = sTime.Value.Date > wTime.Value.Date ? sTime : wTime;
                }
                else if (sTime != null && wTime == null)
                {
                    lastCheckTime = sTime;
                }
                else if (sTime == null && wTime != null)
                {
                    lastCheckTime = wTime;
                }
                else
                {
                    lastCheckTime = null;
                }
                if (lastCheckTime != null)
                {
                    DateTime currentTime = DateTime.Now;
                    if (currentTime > lastCheckTime)
                    {
                        lastCheckTime = currentTime;
                    }
                }
                return lastCheckTime;
            }
            /// <summary>
            /// Scans the newest 20 entries of the named Windows event log and keeps the latest
            /// TimeGenerated. An exception stops the scan, and whatever was found before it is
            /// still returned; if nothing was found, the result is null.
            /// </summary>
            private DateTime? GetCheckTimeFromLog(string logType)
            {
                DateTime firstTime = new DateTime(1901, 1, 1);
                bool hasData = false;
                try
                {

                    EventLog eventLog = new EventLog();//查找系统日志
                    eventLog.Log = logType;
                    EventLogEntryCollection entries = eventLog.Entries;

                    if (entries != null)
                    {
                        for (int i = 1; i <= 20; i++)
                        {
                            EventLogEntry entry = entries[entries.Count - i];
                            if (entry != null && firstTime < entry.TimeGenerated)
                            {
                                firstTime = entry.TimeGenerated;
                                hasData = true;
                            }
                        }
                    }
                }
                catch { }
                if (hasData)
                {
                    return firstTime;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Both files get identical content, so GetLocalInfo's comparison passes next time; a
            /// failed save is only logged and the in-memory state is kept.
            /// </summary>
            private void UpdateLocalInfo()
            {
                if (verifyManager != null && activationInfo != null)
                {
                    if (!verifyManager.SaveVerifyData(activationInfo, verificationFilePath))
                    {
                        PrintLog("UpdateLocalInfo failed!");
                    }
                    if (!verifyManager.SaveVerifyData(activationInfo, _verificationFilePath))
                    {
                        PrintLog("UpdateLocalInfoBackup failed!");
                    }   
                }
            }

            /// <summary>
            /// Returns null if either copy is missing or if the copies differ in any of the
            /// compared fields; IsLicenseSuspended is not part of the comparison.
            /// </summary>
            private ActivationInfo GetLocalInfo()
            {
                ActivationInfo info = verifyManager.GetVerifyData(verificationFilePath);
                ActivationInfo infoBackup = verifyManager.GetVerifyData(_verificationFilePath);
                if (info == null)
                {
                    PrintLog("GetLocalInfo failed!");
                    return null;
                }
                if (infoBackup == null)
                {
                    PrintLog("GetLocalInfoBackup failed!");
                    return null;
                }
                if (info.CheckTime != infoBackup.CheckTime ||
                    info.IsLifeTime != infoBackup.IsLifeTime ||
                    info.LastVerifyTime != infoBackup.LastVerifyTime ||
                    info.ServerActivationTime != infoBackup.ServerActivationTime ||
                    info.ServerExpireTime != infoBackup.ServerExpireTime ||
                    info.SumValidityDays != infoBackup.SumValidityDays )
                {
                    PrintLog("GetLocalInfo: Info different");
                    return null;
                }
                else
                {
                    return info;
                }
            }

            private void PrintLog(string logContent)
            {
                // Prefixes the local date, the time and a fixed tag so entries from this class can
                // be found in the shared log.
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString()+DateTime.Now.ToLongTimeString()+"[ActivationService]" + logContent, null, true);
            }

            /// <summary>
            /// Creates a new client on each call, using the saved settings and the current user's
            /// credentials, with null IDs or tokens replaced by empty strings. When no user is
            /// logged in it returns early and keeps any earlier client.
            /// </summary>
            private void InitService()
            {
                IxtelinUser user=Singleton<MainStorage>.Instance.CurrentUser;
                if (user == null)
                {
                    PrintLog("Init Service : User not login");
                    return;
                }
                var config = Properties.Settings.Default;
                this.licenseService = new IxtelinLicenseClient();
                this.licenseService.ServerUrl = config.LicenseVerifyServer;
                this.licenseService.AppID = config.LicenseVerifyAppID;
                this.licenseService.ServiceCode = config.LicenseVerifyServiceCode;
                this.licenseService.UserUUID = user.ServerID??string.Empty;
                this.licenseService.UserToken = user.ServerToken??string.Empty;
                this.licenseService.APIVersion = "1";
            }

            /// <summary>
            /// 转换硬件指纹为Base64
            /// </summary>
            /// <param name="mID">机器码</param>
            /// <returns>Base64编码后的机器码</returns>
            private static string ToDeviceFingerprintBase64(MachineID mID)
            {
                // Joins MAC address, volume serial and OS id with underscores, then Base64-encodes
                // the UTF-8 bytes; the output can be decoded back to that joined text.
                string machineStr = string.Format("{0}_{1}_{2}", mID.MacAddress, mID.VolumeSerialNumber, mID.SystemOSId);
                byte[] bytes = Encoding.UTF8.GetBytes(machineStr);
                string str = Convert.ToBase64String(bytes);
                return str;

            }
            #endregion

        }
    }
}
