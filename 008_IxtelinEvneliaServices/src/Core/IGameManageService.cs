/*
 * Contract for managing the game library, mostly as tasks, several of which pair an operation
 * result with the data they produce. Games come from a cached or full scan or are added by path,
 * and the game database can be downloaded or uploaded. Installed games with sizes are filtered
 * against a given game set, and extended info is written for a set of games and read back later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
	public interface IGameManageService : INativeSDKService
	{

		/// <summary>
		/// The only member that takes the user configuration directory, a path the other members
		/// never receive as a parameter.
		/// </summary>
		void InitModule(string userConfigDir);

		/// <summary>
		/// 扫描本地所有游戏
		/// </summary>
		/// <param name="useCache">是否使用缓存快速扫描</param>
		/// <returns>游戏列表</returns>
		Task<IList<Ixtelin.Evnelia.Model.Core.Game>> ScanGamesAsync(bool useCache);

		/// <summary>
		/// 手动添加游戏
		/// </summary>
		/// <param name="gamePath">游戏路径</param>
		/// <returns>操作结果和游戏</returns>
		Task<Tuple<OperateResult, Game>> AddGameAsync(string gamePath);

		/// <summary>
		/// 异步下载游戏库
		/// </summary>
		/// <returns>操作结果</returns>
		Task<OperateResult> DownloadGameDBAsync();

		/// <summary>
		/// 异步上传游戏库
		/// </summary>
		/// <returns>操作结果</returns>
		Task<OperateResult> UploadeGameDBAsync();

		/// <summary>
		/// 修改游戏信息
		/// </summary>
		/// <param name="gameID">游戏ID</param>
		/// <param name="field">游戏字段</param>
		/// <param name="value">字段的值</param>
		/// <returns></returns>
		OperateResult UpdateGameInfo(ref string gameID, string field, string value);

		/// <summary>
		/// 获取本机已安装游戏列表
		/// </summary>
		/// <returns>已安装的游戏，带有大小信息</returns>
		Task<IList<InstalledGame>> GetLocalGamesAsync(IEnumerable<Game> filterGames);

		/// <summary>
		/// 获取文件基本信息
		/// </summary>
		/// <param name="filePath">文件路径</param>
		/// <returns>文件基本信息</returns>
		Task<Tuple<OperateResult,InstalledGame>> GetFileBasicInfoAsync(string filePath);

		/// <summary>
		/// 生成游戏扩展信息文件
		/// </summary>
		/// <param name="games">游戏列表</param>
		/// <returns></returns>
		Task GenerateGameExtendInfoFileAsync(IEnumerable<Game> games);

		/// <summary>
		/// 读取游戏扩展信息
		/// </summary>
		/// <returns>游戏扩展信息</returns>
		Task<GameExtInfos> ReadGameExtendInfoAsync();

	}
}
