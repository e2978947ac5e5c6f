/*
 * Keeps a module's identifier, output directory and capture service, and wraps the subclass's Avro
 * write in a call that logs the outcome and returns it as a bool. Initlize has to run before any
 * write, because subclasses combine Directory into file paths and call dcsService. Subclasses
 * override SerializeAvroDataToFileAync and call TrySerializeAvroDataToFileAync after recording
 * each event.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using Microsoft.Win32;
    using Model.BigData.Interfaces;
    using global::System;
    using global::System.Threading.Tasks;
    using global::System.Windows.Input;
    using Model.System;
    using Ixtelin.DCS;

    internal abstract class BaseDetectModule : IDetectModule
    {
        private string id = Guid.NewGuid().ToString();
        public string Id => id;
        public string Directory { get; private set; }
        protected DataCaptureService dcsService;

        public BaseDetectModule()
        {
            // The constructor replaces the field's initial value with the concrete class name
            // minus "DetectModule", so DealsDetectModule gets the Id "Deals".
            id = GetType().Name.Replace("DetectModule", "");
        }

        public virtual void Initlize(DataCaptureService service, string directory)
        {
            dcsService = service;
            Directory = directory;
        }

        public virtual Task SerializeAvroDataToFileAync()
        {
            // With nothing to write, the base returns a task that has already completed.
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Any exception from the override is caught, logged with Directory and returned as false,
        /// so it does not reach the caller.
        /// </summary>
        public virtual async Task<bool> TrySerializeAvroDataToFileAync()
        {
            try
            {
                await SerializeAvroDataToFileAync();
                UtilityHelper.PrintLog($"SerializeAvroDataToFileAync Success {Directory} ", null, false);
                return true;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"SerializeAvroDataToFileAync Failed, directory:{Directory}\r\n{ex} ", null, false);
                return false;
            }
        }

        protected string GetHotkeyString(string key)
        {
            var res = GetHotkey(key);
            if (res == null)
            {
                return null;
            }

            // A part that fails to parse is left out: "Control+A" gives "Control+A", while a bare
            // "A" has a null modifier, so only "A" is returned.
            bool result = Enum.TryParse<ModifierKeys>(res.Item1, out ModifierKeys modifierKeys);
            bool flag = Enum.TryParse<Key>(res.Item2, out Key keys);
            return string.Format("{0}{1}{2}", (result) ? modifierKeys.ToString() : null, (result) ? "+" : null, (flag) ? keys.ToString() : null);
        }

        private Tuple<string, string> GetHotkey(string key)
        {
            if (string.IsNullOrEmpty(key) || key.EndsWith("+"))
            {
                return null;
            }

            // Only the first two parts are used. Input with no '+' is treated as a key with no
            // modifier.
            var str = key.Split('+');
            if (str.Length > 1)
            {
                return new Tuple<string, string>(str[0], str[1]);
            }

            return new Tuple<string, string>(null, str[0]);
        }
    }
}
