/*
 * Wraps the native driver module. InitModule opens it with a database path, and FreeModule
 * forwards with no arguments. ScanDrivers fetches the scan result as XML into a 20000-character
 * buffer. When the module answers 20, the buffer is resized to the size it wrote back and the call
 * is made once more.
 */
using System.Text;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.Evnelia.ImportLibrary;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class DriverController
    {
        private readonly int DEFAULT_BUFFER_SIZE = 20000;

        /// <summary>
        /// Init driver module.
        /// </summary>
        public NativeOperateResult InitModule(string dbFilePath, NativeDllCrashedCallback crashedCallBack)
        {
            return UtilityHelper.ConvertToStatusCode(DriversLibrary.InitModule(dbFilePath, crashedCallBack));
        }

        /// <summary>
        /// Free driver module.
        /// </summary>
        public NativeOperateResult FreeModule()
        {
            return UtilityHelper.ConvertToStatusCode(DriversLibrary.FreeModule());
        }

        /// <summary>
        /// Scan drivers.
        /// </summary>
        public System.Tuple<NativeOperateResult, DriverCollection> ScanDrivers()
        {
            int statusCode = -1;
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // outputBufferSize goes in as the buffer size and can come back changed.
            statusCode = DriversLibrary.DriversScan(outputBuffer, ref outputBufferSize);
            
            string getResultXml = string.Empty;
            // The builder is emptied and set to the reported length before the one retry, and a
            // second 20 is passed on as the status.
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = DriversLibrary.DriversScan(outputBuffer, ref outputBufferSize);
            }
            if (statusCode == 0)
            {
                getResultXml = UtilityHelper.ToStandardXml(outputBuffer.ToString());
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            DriverCollection driversCollection = null;
            // Every & becomes &amp; before parsing, so "A & B" turns into "A &amp; B" and a bare
            // ampersand in the module's text does not stop the XML parser. This also runs on the
            // empty string when the status was not 0.
            getResultXml = getResultXml.Replace("&", "&amp;");
            if (result == NativeOperateResult.Success)
            {
                driversCollection = XmlHelper.Deserialize<DriverCollection>(getResultXml);
            }

            return new System.Tuple<NativeOperateResult, DriverCollection>(result, driversCollection);
        }
    }
}
