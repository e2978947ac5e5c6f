/*
 * Wraps the native defrag module: each call goes through DefragLibrary, and
 * UtilityHelper.ConvertToStatusCode maps its integer status. Defrag items go to the module as
 * serialized XML. GetDefragItems and StartDefrag read XML back through a 20000-character buffer,
 * resized and retried once when the module answers 20. That text is parsed only when the converted
 * result is Success, and every other result comes back with a null payload.
 */
using System.Text;
using Ixtelin.WPF.Library.Helper;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class DefragController
    {
        private readonly int DEFAULT_BUFFER_SIZE = 20000;

        /// <summary>
        /// Init defrag module.
        /// </summary>
        public NativeOperateResult InitModule(string configFilePath, 
            ProgressChangedCallback defragProgressChangedCallback, NativeDllCrashedCallback crashedCallBack)
        {
            // The library takes the crash callback before the progress callback, the reverse of
            // this method's parameter order.
            return UtilityHelper.ConvertToStatusCode(DefragLibrary.InitModule(
                configFilePath, crashedCallBack, defragProgressChangedCallback));
        }

        /// <summary>
        /// Free defrag module.
        /// </summary>
        public NativeOperateResult FreeModule()
        {
            return UtilityHelper.ConvertToStatusCode(DefragLibrary.FreeModule());
        }

        /// <summary>
        /// Add defrag items.
        /// </summary>
        public NativeOperateResult AddDefragItems(DefragCollection defragItems)
        {
            // The whole collection is serialized into one XML string for the module.
            return UtilityHelper.ConvertToStatusCode(
                DefragLibrary.AddDefragItem(XmlHelper.Serialize(defragItems)));
        }

        /// <summary>
        /// Delete defrag items.
        /// </summary>
        public NativeOperateResult DeleteDefragItem(string defargTarget)
        {
            return UtilityHelper.ConvertToStatusCode(DefragLibrary.DeleteDefragItem(defargTarget));
        }

        /// <summary>
        /// Get defrag items.
        /// </summary>
        public System.Tuple<NativeOperateResult, DefragCollection> GetDefragItems()
        {
            int statusCode = -1;
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // The first call uses the default size, and the module may write a different size back
            // through outputBufferSize.
            statusCode = DefragLibrary.GetDefragData(outputBuffer, ref outputBufferSize);

            string getResultXml = string.Empty;
            // On 20 the builder is emptied and set to the reported length so the retry gets a
            // buffer that large. A second 20 is not retried.
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = DefragLibrary.GetDefragData(outputBuffer, ref outputBufferSize);
            }
            if (statusCode == 0)
            {
                // The raw text goes through ToStandardXml only for status 0, so for any other
                // status getResultXml stays empty.
                getResultXml = UtilityHelper.ToStandardXml(outputBuffer.ToString());
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            DefragCollection defragCollection = null;
            // Whether parsing happens depends on the converted result, and a parse exception is
            // not caught here.
            if (result == NativeOperateResult.Success)
            {
                defragCollection = XmlHelper.Deserialize<DefragCollection>(getResultXml);
            }

            return new System.Tuple<NativeOperateResult, DefragCollection>(result, defragCollection);
        }

        /// <summary>
        /// Start defrag.
        /// </summary>
        public System.Tuple<NativeOperateResult, DefragResult> StartDefrag(string defragTarget)
        {
            int statusCode = -1;
            int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
            StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
            // Uses the same two-try buffer pattern as GetDefragItems, passing the target on both
            // calls, and parses the text into a DefragResult.
            statusCode = DefragLibrary.StartDefrag(defragTarget, outputBuffer, ref outputBufferSize);

            string getResultXml = string.Empty;
            if (statusCode == 20)
            {
                outputBuffer.Clear();
                outputBuffer.Length = outputBufferSize;
                statusCode = DefragLibrary.StartDefrag(defragTarget, outputBuffer, ref outputBufferSize);
            }
            if (statusCode == 0)
            {
                getResultXml = UtilityHelper.ToStandardXml(outputBuffer.ToString());
            }

            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(statusCode);
            DefragResult defragCollection = null;
            if (result == NativeOperateResult.Success)
            {
                defragCollection = XmlHelper.Deserialize<DefragResult>(getResultXml);
            }

            return new System.Tuple<NativeOperateResult, DefragResult>(result, defragCollection);
        }

        /// <summary>
        /// Stop defrag.
        /// </summary>
        public NativeOperateResult StopDefrag()
        {
            return UtilityHelper.ConvertToStatusCode(DefragLibrary.StopDefrag());
        }

        /// <summary>
        /// Check is ssd device.
        /// </summary>
        public bool CheckIsSSDDevice(string defragPath)
        {
            // Only a native return of exactly 1 gives true, and every other value gives false.
            return DefragLibrary.CheckIsSSDDevice(defragPath) == 1;
        }
    }
}
