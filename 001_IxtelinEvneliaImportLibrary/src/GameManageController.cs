/*
 * Wraps the native game module and converts its integer statuses into NativeOperateResult values.
 * The list and lookup calls share one pattern. A 200000-character buffer goes to the module with
 * its size by reference, and status 20 causes one retry at the size the module wrote back. The
 * text goes through ToStandardXml and is deserialized only for an accepted result. AddGame also
 * accepts Exist, and UpdateGameInfo lets the module rewrite the game id in place. DownloadGameDB
 * and UploadeGameDB are plain forwards.
 */
using Ixtelin.WPF.Library.Helper;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class GameManageController
    {
        /// <summary>
        /// Starting size, in characters, of every output buffer in this class.
        /// </summary>
        private readonly int DEFAULT_BUFFER_SIZE = 200000;

        /// <summary>
        /// Init game scanner module.
        /// </summary>
        public NativeOperateResult InitModule(string configDir, string userGameConfigDir, NativeDllCrashedCallback crashedCallBack)
        {
            return UtilityHelper.ConvertToStatusCode(GameManageLibrary.InitModule(configDir, userGameConfigDir, crashedCallBack));
        }

        public System.Tuple<NativeOperateResult, ScanGamesCollection> GetGames(bool useCache)
        {
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // useCache is passed to both the first call and the retry, so the retry keeps the
            // caller's choice.
            int statusCode = GameManageLibrary.GetGames(outputBuffer, ref outputBufferSize, useCache);
            // On 20 the buffer is emptied and its length set to the size written back. If the
            // module reports 350000, for example, the retry gets 350000 characters, and a second
            // 20 is not retried.
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = GameManageLibrary.GetGames(outputBuffer, ref outputBufferSize, useCache);
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            // The buffer is parsed without checking the raw status for 0; only the converted
            // result decides.
            if (result == NativeOperateResult.Success)
            {
                var games = XmlHelper.Deserialize<ScanGamesCollection>(UtilityHelper.ToStandardXml(outputBuffer.ToString()));
                return new System.Tuple<NativeOperateResult, ScanGamesCollection>(result, games);
            }

            return new System.Tuple<NativeOperateResult, ScanGamesCollection>(result, null);
        }

        /// <summary>
        /// Add a game by its file. A game already there comes back with Exist.
        /// </summary>
        public System.Tuple<NativeOperateResult, ScanGames> AddGame(string filePath)
        {
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            int statusCode = GameManageLibrary.AddGame(filePath, outputBuffer, ref outputBufferSize);
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = GameManageLibrary.AddGame(filePath, outputBuffer, ref outputBufferSize);
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            // Exist is handled like Success: the module's XML for the game is parsed, so the
            // caller gets game data in both cases.
            if (result == NativeOperateResult.Success || result == NativeOperateResult.Exist)
            {
                var game = XmlHelper.Deserialize<ScanGames>(UtilityHelper.ToStandardXml(outputBuffer.ToString()));
                return new System.Tuple<NativeOperateResult, ScanGames>(result, game);
            }

            return new System.Tuple<NativeOperateResult, ScanGames>(result, null);
        }

        public NativeOperateResult DownloadGameDB()
        {
            return UtilityHelper.ConvertToStatusCode(GameManageLibrary.DownloadDB());
        }

        public NativeOperateResult UploadeGameDB()
        {
            return UtilityHelper.ConvertToStatusCode(GameManageLibrary.UploadGameInfo());
        }

        /// <summary>
        /// Update a field of a game; the module may give the game a new id.
        /// </summary>
        public NativeOperateResult UpdateGameInfo(ref string gameID, string field, string value)
        {
            // The builder starts with the current id so the module receives it, and has room for
            // 64 characters that the module can overwrite.
            StringBuilder id = new StringBuilder(gameID, 64);
            var result = UtilityHelper.ConvertToStatusCode(GameManageLibrary.UpdateGameInfo(id, field, value));
            // gameID is overwritten with the buffer content after every call, whatever the result.
            gameID = id.ToString();
            return result;
        }

        public System.Tuple<NativeOperateResult, InstalledGamesCollection> GetLocalGamesList(string filterGamesXml)
        {
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // filterGamesXml is passed unchanged on both tries.
            int statusCode = GameManageLibrary.GetLocalGamesList(filterGamesXml, outputBuffer, ref outputBufferSize);
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = GameManageLibrary.GetLocalGamesList(filterGamesXml, outputBuffer, ref outputBufferSize);
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            if (result == NativeOperateResult.Success)
            {
                var games = XmlHelper.Deserialize<InstalledGamesCollection>(UtilityHelper.ToStandardXml(outputBuffer.ToString()));
                return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, games);
            }

            return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, null);
        }

        public System.Tuple<NativeOperateResult, InstalledGamesCollection> GetFileBasicInfo(string filePath)
        {
            int statusCode = -1;
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // Same two-try pattern as the other getters, but here the text is copied only when the
            // raw status is 0, before the converted result is checked.
            statusCode = GameManageLibrary.GetFileBasicInfo(filePath, outputBuffer, ref outputBufferSize);
            
            string getResultXml = string.Empty;
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = GameManageLibrary.GetFileBasicInfo(filePath, outputBuffer, ref outputBufferSize);
            }
            if (statusCode == 0)
            {
                getResultXml = UtilityHelper.ToStandardXml(outputBuffer.ToString());
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            if (result == NativeOperateResult.Success)
            {
                // The result reuses InstalledGamesCollection, so the file's details arrive as
                // entries of that list.
                InstalledGamesCollection info = XmlHelper.Deserialize<InstalledGamesCollection>(getResultXml);
                return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, info);
            }

            return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, null);
        }
    }
}
