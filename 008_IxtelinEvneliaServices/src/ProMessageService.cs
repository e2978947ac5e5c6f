/*
 * Keeps one process-wide monitor that tells the pro message server whether this client is
 * currently using the streaming feature. Both public calls run Init lazily, and Init needs a
 * current user and a non-empty token. If either is missing, no monitor is created and the call
 * only logs, so the next call tries again. When the monitor reports the feature occupied, the
 * service raises OnProFunctionOcuppy and then reports itself as not using it.
 */
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model.AccountSystem;
using Ixtelin.Storage;
using RestrictionsChannel;
using System;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services
{
    public class ProMessageService
    {
        private ProMessageService()
        {
        }
        /// <summary>
        /// 证明正在使用流媒体功能 ，从停用到启用需要调用
        /// </summary>
        public async Task UseProFunction()
        {
            if (!IsInit)
                await Init();
            if (IsInit)
                await monitor.UsePro();
            else
                Log("[UseProFunction]not init");
        }
        /// <summary>
        /// 证明没有使用流媒体功能，从启用到停用时调用
        /// </summary>
        public async Task StopUseProFunction()
        {
            if (!IsInit)
                await Init();
            if (IsInit)
                await monitor.UnusePro();
            else
                Log("[StopUseProFunction]not init");
        }
        private async Task Init()
        {
            if (Singleton<MainStorage>.Instance.CurrentUser != null)
            {
                string token = await Auth2Service.Instance.GetToken();
                // IsInit is checked again after the await because another call may have finished
                // Init while this one waited for the token.
                if (!string.IsNullOrEmpty(token) && !IsInit)
                {
                    monitor = new ProMonitor();
                    string server = Properties.Settings.Default.ProMessageServer;
                    string clientId = Properties.Settings.Default.ProMessageClientId;
                    monitor.Init(server, Singleton<MainStorage>.Instance.CurrentUser.ServerID, token, clientId);
                    // The handler is attached before IsInit is set, so a monitor marked ready
                    // already has its occupied handler.
                    monitor.ProOccupiedEvent += monitor_ProOccupiedEvent;
                    IsInit = true;
                }
            }
        }

        private void InnerUnusePro()
        {
            monitor.UnusePro();
        }
        public bool IsInit = false;
        public event EventHandler OnProFunctionOcuppy;
        private void Log(string content)
        {
            UtilityHelper.PrintLog("[ProMessageService]" + content);
        }

        void monitor_ProOccupiedEvent(object sender, EventArgs e)
        {
            // Subscribers get this service as the sender and null event args.
            if (OnProFunctionOcuppy != null)
                OnProFunctionOcuppy(this, null);
            Log("pro ocuppied");
            InnerUnusePro();
        }

        private ProMonitor monitor;
        private static ProMessageService instance = new ProMessageService();
        public static ProMessageService Instance { get { return instance; } }
    }
}
