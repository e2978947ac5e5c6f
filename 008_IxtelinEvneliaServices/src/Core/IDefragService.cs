using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.Core
{
	/// <summary>
	/// DEFRAG相关功能
	/// </summary>
	public interface IDefragService : INativeSDKService
	{
		/// <summary>
		/// DEFRAG进度变化事件
		/// </summary>
		event EventHandler<DefragProgressChangedEventArgs> DefragProgressChanged;

		/// <summary>
		/// 批量添加/更新DEFRAG项
		/// </summary>
		/// <param name="items">DEFRAG项</param>
		/// <returns>操作结果</returns>
		Ixtelin.Evnelia.Model.Core.OperateResult AddDefragItems(IEnumerable<Ixtelin.Evnelia.Model.Core.DefragItem> items);

		/// <summary>
		/// 删除DEFRAG项
		/// </summary>
		/// <param name="item">DEFRAG项</param>
		/// <returns>操作结果</returns>
		Ixtelin.Evnelia.Model.Core.OperateResult DeleteDefragItem(Ixtelin.Evnelia.Model.Core.DefragItem item);

		/// <summary>
		/// 获取DEFRAG项
		/// </summary>
		/// <returns>DEFRAG列表和操作结果</returns>
		Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, IEnumerable<Ixtelin.Evnelia.Model.Core.DefragItem>> GetDefragItems();

		/// <summary>
		/// 异步获取DEFRAG项
		/// </summary>
		/// <returns>DEFRAG列表和操作结果</returns>
		Task<Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, IEnumerable<Ixtelin.Evnelia.Model.Core.DefragItem>>> GetDefragItemsAsync();

		/// <summary>
		/// 开始整理磁盘碎片
		/// </summary>
		/// <param name="item">磁盘</param>
		/// <returns>操作结果和整理结果</returns>
		Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, Ixtelin.Evnelia.Model.Core.DefragResult> StartDefrag(Ixtelin.Evnelia.Model.Core.DefragItem item);

		/// <summary>
		/// 开始整理磁盘碎片
		/// </summary>
		/// <param name="item">磁盘</param>
		/// <returns>操作结果和整理结果</returns>
		Task<Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, Ixtelin.Evnelia.Model.Core.DefragResult>> StartDefragAsync(Ixtelin.Evnelia.Model.Core.DefragItem item);

		/// <summary>
		/// 停止整理磁盘碎片
		/// </summary>
		/// <returns>操作结果</returns>
		Ixtelin.Evnelia.Model.Core.OperateResult StopDefrag();

		/// <summary>
		/// 检查是否是SSD设备
		/// </summary>
		/// <param name="defragPath">格式为 X:的路径</param>
		/// <returns>是SSD返回TRUE</returns>
		bool CheckIsSSDDevice(string defragPath);
	}
}
