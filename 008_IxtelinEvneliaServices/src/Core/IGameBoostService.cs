/*
 * Declares the boost operations that GameBoostService implements. Results pair an OperateResult
 * with a state or a sequence, and the three list queries and the start and restore calls each come
 * in a blocking form and a Task form that returns the same tuple.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 游戏加速相关功能
    /// </summary>
    public interface IGameBoostService : INativeSDKService
    {
        /// <summary>
        /// 加速/还原进度变化事件
        /// </summary>
        event EventHandler<BoostProgressChangedEventArgs> BoostProgressChanged;

        /// <summary>
        /// 切换用户配置目录和自动加速模式
        /// </summary>
        OperateResult ChangeConfigInfo(string currentUserConfigDir, bool autoMode);

        Tuple<OperateResult, BoostState> StartBoost();

        Task<Tuple<OperateResult, BoostState>> StartBoostAsync();

        Tuple<OperateResult, BoostState> RestoreFromBoost();

        Task<Tuple<OperateResult, BoostState>> RestoreFromBoostAsync();

        /// <summary>
        /// StopBoost and CheckIsBoosted return no OperateResult, so a failure of either is not
        /// reported through a status.
        /// </summary>
        void StopBoost();

        bool CheckIsBoosted();

        /// <summary>
        /// In GameBoostService the sequence is empty rather than null when the controller returns
        /// no list.
        /// </summary>
        Tuple<OperateResult, IEnumerable<BoostProcess>> GetProcesses();

        Task<Tuple<OperateResult, IEnumerable<BoostProcess>>> GetProcessesAsync();

        Tuple<OperateResult, IEnumerable<BoostService>> GetServices();

        Task<Tuple<OperateResult, IEnumerable<BoostService>>> GetServicesAsync();

        Tuple<OperateResult, IEnumerable<BoostOther>> GetOthers();

        Task<Tuple<OperateResult, IEnumerable<BoostOther>>> GetOthersAsync();

        OperateResult SetProcessStatus(BoostProcess process);

        OperateResult SetServiceStatus(BoostService service);

        OperateResult SetOtherStatus(BoostOther other);
    }
}
