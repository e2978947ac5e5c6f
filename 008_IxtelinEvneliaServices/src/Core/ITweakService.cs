using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 系统优化相关功能
    /// </summary>
    public interface ITweakService : INativeSDKService
    {
        /// <summary>
        /// 优化选中的项：专家模式写入新值，否则写入推荐值
        /// </summary>
        OperateResult StartTweak(IEnumerable<TweakItem> items, bool expertMode);

        /// <summary>
        /// 将导入的新值保存到优化库
        /// </summary>
        OperateResult ImportTweaksToDB(TweakItems items);

        /// <summary>
        /// 是否有Ixtelin优化过的项
        /// </summary>
        bool CheckIsOptimized();

        /// <summary>
        /// 撤销Ixtelin的优化
        /// </summary>
        OperateResult RestoreToIxtelinDefault();

        /// <summary>
        /// 还原为Windows默认值
        /// </summary>
        OperateResult RestoreToWindowsDefault();

        /// <summary>
        /// 保存优化项的新值
        /// </summary>
        OperateResult SetTweakItem(TweakItem item);

        /// <summary>
        /// 获取优化项，ValueDefault 为系统当前值
        /// </summary>
        Task<Tuple<OperateResult, IEnumerable<TweakItem>>> GetTweakItemsAsync();
    }
}
