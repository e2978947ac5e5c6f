using Ixtelin.WPF.Library.Helper;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class GameManageController
    {
        private readonly int DEFAULT_BUFFER_SIZE = 200000;

        public System.Tuple<NativeOperateResult, InstalledGamesCollection> GetFileBasicInfo(string filePath)
        {
            int statusCode = -1;
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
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
                InstalledGamesCollection info = XmlHelper.Deserialize<InstalledGamesCollection>(getResultXml);
                return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, info);
            }

            return new System.Tuple<NativeOperateResult, InstalledGamesCollection>(result, null);
        }
    }
}
