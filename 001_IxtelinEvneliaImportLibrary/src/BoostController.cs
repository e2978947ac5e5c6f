/*
 * Wraps the native boost module for callers and turns each integer status from BoostLibrary into a
 * NativeOperateResult through UtilityHelper.ConvertToStatusCode. InitModule hands the module its
 * config directory, the two callbacks and a fixed power plan name and description. StartBoost and
 * RestoreFromBoost read back a boost state only when the call succeeds. The three getters share
 * TryGetBoostObject, which fills a text buffer from the module and, on status 0, hands the text to
 * XML deserialization into the matching collection. The setters forward one item's flags, and
 * StopBoost, StopGetOperate and ReleaseModel forward calls that return nothing.
 */
using System.Text;
using System;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.Logging;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class BoostController
    {
        /// <summary>
        /// Starting capacity, in characters, of the buffer the getters lend to the native module.
        /// The module can write back a different size, and TryGetBoostObject then retries once with
        /// that size.
        /// </summary>
        private readonly int DEFAULT_BUFFER_SIZE = 200000;
        #region Public Methods

        /// <summary>
        /// Init boost module.
        /// </summary>
        /// <param name="configDir">The config file directory.</param>
        /// <param name="progressCallback">Boost progress changed callback.</param>
        /// <param name="crashCallback">Boost crashed callback.</param>
        public NativeOperateResult InitModule(string configDir,
            BoostProgressChangedCallback progressCallback, NativeDllCrashedCallback crashCallback)
        {
            // The two fixed strings go to the module as the power plan name and description, and
            // the callbacks are passed on as given.
            return UtilityHelper.ConvertToStatusCode(
                BoostLibrary.InitModule(configDir, "Ixtelin Cortex Power Plan", "Activate when Boost is toggled on if selected in Ixtelin Cortex",
                    progressCallback, crashCallback));
        }

        public Tuple<NativeOperateResult, NativeBoostState> StartBoost()
        {
            // Stays 0 unless the native call writes a state through the ref parameter.
            int state = 0;
            var result = UtilityHelper.ConvertToStatusCode(BoostLibrary.StartBoost(ref state));
            // The raw state is converted only on success. Any other result is paired with
            // NativeBoostState.Invalid, so callers never get a state from a failed call.
            if (result == NativeOperateResult.Success)
            {
                NativeBoostState boostState = UtilityHelper.ConvertToBoostState(state);
                return new Tuple<NativeOperateResult, NativeBoostState>(result, boostState);
            }

            return new Tuple<NativeOperateResult, NativeBoostState>(result, NativeBoostState.Invalid);
        }

        public Tuple<NativeOperateResult, NativeBoostState> RestoreFromBoost()
        {
            // Follows the same pattern as StartBoost: the state is read back only when the restore
            // succeeds, and otherwise Invalid comes with the result.
            int state = 0;
            var result = UtilityHelper.ConvertToStatusCode(BoostLibrary.Restore(ref state));
            if (result == NativeOperateResult.Success)
            {
                NativeBoostState boostState = UtilityHelper.ConvertToBoostState(state);
                return new Tuple<NativeOperateResult, NativeBoostState>(result, boostState);
            }

            return new Tuple<NativeOperateResult, NativeBoostState>(result, NativeBoostState.Invalid);
        }

        public void StopBoost()
        {
            BoostLibrary.Stop();
        }

        public Tuple<NativeOperateResult, BoostProcessesCollection> GetProcesses()
        {
            string outputXml;
            // TryGetBoostObject leaves outputXml empty unless the native status is 0.
            var tupleResult = UtilityHelper.ConvertToStatusCode(TryGetBoostObject(BoostType.Process, out outputXml));
            if (tupleResult == NativeOperateResult.Success)
            {
                // A parse failure is logged with the status and the raw XML. It then returns a
                // Success result that carries a null collection, so callers must check the
                // collection as well as the result.
                try
                {
                    BoostProcessesCollection result = XmlHelper.Deserialize<BoostProcessesCollection>(UtilityHelper.ToStandardXml(outputXml));
                    return new Tuple<NativeOperateResult, BoostProcessesCollection>(tupleResult, result);
                }
                catch (Exception ex)
                {
                    Singleton<Log4netLogger>.Instance.LogInfo(string.Format("GetProcesses status code: {0},\r\nXml: {1}\r\nException: {2}",
                        tupleResult.ToString(), outputXml, ex.ToString()));
                    return new Tuple<NativeOperateResult, BoostProcessesCollection>(tupleResult, null);
                }
            }

            return new Tuple<NativeOperateResult, BoostProcessesCollection>(tupleResult, null);
        }



        public Tuple<NativeOperateResult, BoostServicesCollection> GetServices()
        {
            string outputXml;
            var tupleResult = UtilityHelper.ConvertToStatusCode(TryGetBoostObject(BoostType.Service, out outputXml));
            // Unlike GetProcesses, an exception from ToStandardXml or Deserialize here is not
            // caught and reaches the caller.
            if (tupleResult == NativeOperateResult.Success)
            {
                BoostServicesCollection result =
                    XmlHelper.Deserialize<BoostServicesCollection>(UtilityHelper.ToStandardXml(outputXml));
                return new Tuple<NativeOperateResult, BoostServicesCollection>(tupleResult, result);
            }

            return new Tuple<NativeOperateResult, BoostServicesCollection>(tupleResult, null);
        }

        public Tuple<NativeOperateResult, BoostOthersCollection> GetOthers()
        {
            string outputXml;
            // Same flow as GetServices, with no catch around deserialization.
            var tupleResult = UtilityHelper.ConvertToStatusCode(TryGetBoostObject(BoostType.Other, out outputXml));
            if (tupleResult == NativeOperateResult.Success)
            {
                BoostOthersCollection result = XmlHelper.Deserialize<BoostOthersCollection>(UtilityHelper.ToStandardXml(outputXml));
                return new Tuple<NativeOperateResult, BoostOthersCollection>(tupleResult, result);
            }

            return new Tuple<NativeOperateResult, BoostOthersCollection>(tupleResult, null);
        }

        /// <summary>
        /// Both flags go to the module unchanged together with the process name.
        /// </summary>
        public NativeOperateResult SetProcessStatus(string name, bool inBlackList, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.SetProcessesBoost(name, inBlackList, needBoost));
        }

        public NativeOperateResult SetServiceStatus(string name, bool isThirdService, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.SetServicesBoost(name, isThirdService, needBoost));
        }

        public NativeOperateResult SetOtherStatus(string id, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.SetOthersBoost(id, needBoost));
        }

        public NativeOperateResult SetGameShowOnVirtualDesktop(ValuesCollection values)
        {
            // The values are serialized into one XML string, a Values element holding one Value
            // per entry, and passed to the module.
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.SetGamesPid(XmlHelper.Serialize(values)));
        }

        public bool CheckIsBoosted()
        {
            return BoostLibrary.IsBoosted();
        }

        public NativeOperateResult ExitGameDesk()
        {
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.ExitGameDesk());
        }

        public bool CheckGameDesktopEnable()
        {
            return BoostLibrary.GameDeskTopEnable();
        }

        public bool CheckExplorerEnable()
        {
            return BoostLibrary.CheckExplorerEnable();
        }

        public NativeOperateResult ChangeConfigInfo(string currentUserConfigDir, bool autoMode)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLibrary.ChangeConfigInfo(currentUserConfigDir, autoMode));
        }

        public void StopGetOperate()
        {
            BoostLibrary.StopGetOperate();
        }

        public void ReleaseModel()
        {
            BoostLibrary.ReleaseModel();
        }

        #endregion Public Methods

        #region Private Method

        /// <summary>
        /// Fetches the XML text for one kind of boost item. The size goes by reference, so the
        /// module can write back a size, and status 20 causes exactly one retry with that size. For
        /// example, if the first call reports 250000, the second call gets a 250000-character
        /// buffer.
        /// </summary>
        private int TryGetBoostObject(BoostType infoType, out string outputXml)
        {
            outputXml = string.Empty;
            try
            {
                // Stays -1 if infoType matches no case, and that value is returned as the status.
                int statusCode = -1;
                int outputBufferSize = this.DEFAULT_BUFFER_SIZE;
                StringBuilder outputBuffer = new StringBuilder(outputBufferSize);
                switch (infoType)
                {
                    case BoostType.Process:
                        statusCode = BoostLibrary.GetProcessesDetail(outputBuffer, ref outputBufferSize);
                        if (statusCode == 20)
                        {
                            // Clear followed by setting Length fills the builder with that many
                            // null characters, which grows its capacity so the marshaled buffer is
                            // at least the reported size.
                            outputBuffer.Clear();
                            outputBuffer.Length = outputBufferSize;
                            statusCode = BoostLibrary.GetProcessesDetail(outputBuffer, ref outputBufferSize);
                        }
                        break;
                    case BoostType.Service:
                        statusCode = BoostLibrary.GetServicesDetail(outputBuffer, ref outputBufferSize);
                        if (statusCode == 20)
                        {
                            outputBuffer.Clear();
                            outputBuffer.Length = outputBufferSize;
                            statusCode = BoostLibrary.GetServicesDetail(outputBuffer, ref outputBufferSize);
                        }
                        break;
                    case BoostType.Other:
                        statusCode = BoostLibrary.GetOthersDetail(outputBuffer, ref outputBufferSize);
                        if (statusCode == 20)
                        {
                            outputBuffer.Clear();
                            outputBuffer.Length = outputBufferSize;
                            statusCode = BoostLibrary.GetOthersDetail(outputBuffer, ref outputBufferSize);
                        }
                        break;
                }

                // Only status 0 copies the buffer out. Any other status, including a second 20,
                // leaves outputXml empty.
                if (statusCode == 0)
                {
                    outputXml = outputBuffer.ToString();
                }

                return statusCode;
            }
            catch (Exception ex)
            {
                // Any exception from the native calls is logged with the item type and reported as
                // status 1 rather than thrown.
                Singleton<Log4netLogger>.Instance.LogInfo(string.Format("Get boost object exception. Boost type: {0}\r\n Exception info: {1}", infoType, ex));
                return 1;
            }
        }

        #endregion
    }
}
