/*
 * Backs a crash-report window. Assigning AppException writes a detailed error log, and the user
 * can then open debug information or send the crash as feedback. FeedbackCmd gathers supplemental
 * files from FeedbackService and a generated list of MD5 hashes of the program's DLLs. It then
 * submits them with the user's description through MainStorage. The _isFeedbacking flag and a
 * non-empty AppendDescription gate the command until the completion callback clears the flag. That
 * callback shows the outcome in a message box and closes WindowUI, so WindowUI must be set before
 * a report is sent.
 */
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Exceptions;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Storage;
using Ixtelin.Storage.Feedback;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Logging;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Ixtelin.Evnelia.ViewModel
{
    public class VMExceptionHandle : BaseViewModel
    {
        IExceptionService _service;
        bool _isFeedbacking = false;
        private Exception _appException;

        public Exception AppException
        {
            get { return _appException; }
            // Setting this property has a side effect: it writes the exception, along with system
            // and device details, to the log at once through GenerateExceptionLog, even when the
            // same exception is assigned again.
            set 
            { 
                _appException = value;
                GenerateExceptionLog(_appException);
            }
        }

        /// <summary>
        /// Paths attached to the feedback report; ViewDebugInfo opens the entry at index 1 once
        /// there are at least two.
        /// </summary>
        public List<string> SupplementalFiles { get; set; }

        public const string AppendDescriptionPropertyName = "AppendDescription";
        private string _appendDescription = string.Empty;
        public string AppendDescription
        {
            get
            {
                return _appendDescription;
            }
            set
            {
                if (_appendDescription != value)
                {
                    _appendDescription = value;
                    RaisePropertyChanged(AppendDescriptionPropertyName);
                }
            }
        }

        public VMExceptionHandle(IExceptionService service)
        {
            _service = service;
            SupplementalFiles = new List<string>();
        }
        ICommand _feedbackCommand;

        public Window WindowUI { get; set; }

        public ICommand FeedbackCommand
        {
            get
            {
                if (this._feedbackCommand == null)
                {
                    this._feedbackCommand = new RelayCommand(FeedbackCmd, CanFeedbackCmd);
                }

                return this._feedbackCommand;
            }
        }

        /// <summary>
        /// Feedback is allowed only when no submission is in progress and the user has typed a
        /// description; a null or empty description keeps the command disabled.
        /// </summary>
        bool CanFeedbackCmd()
        {
            if (_isFeedbacking || string.IsNullOrEmpty(AppendDescription))
                return false;
            else
                return true;
        }


        /// <summary>
        /// The flag is raised before the first await, so CanFeedbackCmd reports false for a second
        /// click while the hash list is still being built.
        /// </summary>
        async void FeedbackCmd()
        {
            _isFeedbacking = true;
            SupplementalFiles.AddRange(FeedbackService.GenerateSupplementalFiles());
            // A failure while building the hash list is swallowed, so the report is still sent,
            // just without that file.
            try
            {
                var md5File = await CreateMD5FileAsync();
                SupplementalFiles.Add(md5File);
            }
            catch
            { }

            // The entry assembly's version is sent with the report, and progress and completion
            // come back through the two callbacks below.
            MainStorage.Instance.SubmitFeedbackReport(FeedbackProduct.Emily, FeedbackCategory.Crash, "Crash Report", AppendDescription, true, Assembly.GetEntryAssembly().GetName().Version.ToString(), SupplementalFiles.ToArray(), FeedbackProgressChangedBack, FeedbackCompleteCallBack);
        }

        private void FeedbackCompleteCallBack(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null Result ends the submission silently: the flag is cleared, and no message is
            // shown and the window stays open.
            if (e.Result == null)
            {
                _isFeedbacking = false;
                return;
            }

            VMDialogWindow dialogWindowVM = ViewModelLocator.DialogWindowVM;

            string caption = UtilityHelper.GetStringResources("InformationTitle");
            string content = string.Empty;

            // When the operation was cancelled, content stays empty, yet the message box is still
            // shown and the window still closed.
            if (!e.Cancelled)
            {
                // Only the exact text "Submit Failed" counts as failure; any other non-null result
                // is reported as success.
                if (e.Result != null && e.Result.ToString() == "Submit Failed")
                {
                    content = UtilityHelper.GetStringResources("FeedbackSubmitFailed");
                }
                else
                {
                    content = UtilityHelper.GetStringResources("FeedbackubmitSucceed");
                }
            }
            // The message box and the window close run through DispatcherHelper so that the WPF
            // objects are touched on the dispatcher thread.
            DispatcherHelper.Invoke(() =>
            {
                MessageBox.Show(WindowUI,content, caption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                WindowUI.Close();
            });

            _isFeedbacking = false;
        }

        private void FeedbackProgressChangedBack(object sender, ProgressChangedEventArgs e)
        {

        }

        ICommand _viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                if (_viewCommand == null)
                {
                    _viewCommand = new RelayCommand(() => 
                    {
                        ViewDebugInfo();
                    }); 
                }
                return _viewCommand;
            }
        }

        /// <summary>
        /// Opens the second supplemental file when at least two are listed, otherwise the main log
        /// file, with the shell's default handler; any failure to start it is ignored.
        /// </summary>
        void ViewDebugInfo()
        {
            try
            {
                if (SupplementalFiles.Count < 2)
                {
                    Process.Start(ConstantResource.LoggingFilePath);
                }
                else
                {
                    Process.Start(SupplementalFiles[1]);
                }
            }
            catch { }
        }


        /// <summary>
        /// Builds one log entry from system, device, process and module details followed by the
        /// exception; if anything outside the inner try fails, a shorter entry holding only the
        /// exception details is logged instead.
        /// </summary>
        void GenerateExceptionLog(Exception ex)
        {
            try
            {
                StringBuilder systemInfoBuilder = new StringBuilder();
                StringBuilder deviceInfoBuilder = new StringBuilder();
                _service.GetSystemInfo(ref systemInfoBuilder);
                _service.GetDeviceInfo(ref deviceInfoBuilder);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"\r\n****** Ixtelin Cortex Version: {Assembly.GetEntryAssembly().GetName().Version.ToString()} ******\r\n");
                sb.AppendLine(systemInfoBuilder.ToString());
                sb.AppendLine(deviceInfoBuilder.ToString());
                // Process and module details are optional: errors here are swallowed so the
                // exception itself still gets logged.
                try
                {
                    _service.GetProcessesInfo(ref sb);
                    _service.GetModulesInfo(ref sb);
                }
                catch { }

                sb.AppendLine(@"WPF Window Thread Exception Occurred：").AppendLine();
                var aggregatedException = ex as AggregateException;
                if (aggregatedException != null)
                {
                    // Flatten lifts nested aggregates so that InnerException is the first
                    // non-aggregate failure; only its message and stack trace are logged, not the
                    // other inner exceptions.
                    aggregatedException = aggregatedException.Flatten();
                    sb.AppendLine(aggregatedException.InnerException.Message);
                    sb.AppendLine(aggregatedException.InnerException.StackTrace);
                }
                else
                {
                    sb.AppendLine(ex.ToString());
                }
                Log4netLogger.Instance.LogError(sb.ToString());
            }
            catch
            {
                StringBuilder sb = new StringBuilder();
                // The fallback prefers the inner exception's message and stack trace, and uses the
                // full exception text only when there is no inner exception.
                if (ex.InnerException != null)
                {
                    sb.AppendLine(ex.InnerException.Message);
                    sb.AppendLine(ex.InnerException.StackTrace);
                }
                else
                {
                    sb.AppendLine(ex.ToString());
                }
                Log4netLogger.Instance.LogError(sb.ToString());
            }
        }

        /// <summary>
        /// Writes one "name:hash" line for every DLL directly under the application base directory,
        /// then for every DLL under its Cef subfolder, and returns the file's path. The file has a
        /// fixed name in the temp folder and is overwritten each time. If the Cef folder is
        /// missing, Directory.GetFiles throws, the writer is disposed and the exception reaches the
        /// caller.
        /// </summary>
        async Task<string> CreateMD5FileAsync()
        {
            string md5Path = Path.Combine(Path.GetTempPath(), "cortex_dll_md5_list.txt");
            using (StreamWriter sw = new StreamWriter(md5Path, false, Encoding.UTF8))
            {
                string workPath = AppDomain.CurrentDomain.BaseDirectory;
                sw.WriteLine("#work directory#");
                sw.WriteLine();
                string[] dllFiles = Directory.GetFiles(workPath, "*.dll", SearchOption.TopDirectoryOnly);
                foreach (string dllFile in dllFiles)
                {
                    var md5 = await GetMD5FromFileAsync(dllFile);
                    string md5Str = md5;
                    string fileName = Path.GetFileName(dllFile);
                    sw.WriteLine($"{fileName}:{md5Str}");
                }
                sw.WriteLine();
                sw.WriteLine();
                sw.WriteLine("#cef directory#");
                sw.WriteLine();
                string[] cefDllFiles = Directory.GetFiles(Path.Combine(workPath, "Cef"), "*.dll", SearchOption.TopDirectoryOnly);
                foreach (string dllFile in cefDllFiles)
                {
                    var md5 = await GetMD5FromFileAsync(dllFile);
                    string md5Str = md5;
                    string fileName = Path.GetFileName(dllFile);
                    sw.WriteLine($"{fileName}:{md5Str}");
                }
            }
            return md5Path;
        }

        /// <summary>
        /// Hashes the file on a thread-pool thread and returns the 16-byte MD5 digest as 32
        /// lowercase hex characters. Any error, such as a locked or missing file, yields the text
        /// "failed", so one bad file does not stop the list.
        /// </summary>
        async Task<string> GetMD5FromFileAsync(string fileName)
        {
            try
            {
                byte[] retVal = null;
                await Task.Run(() =>
                {
                    using (var md5 = new MD5CryptoServiceProvider())
                    using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        retVal = md5.ComputeHash(file);
                    }
                });
                if (retVal == null)
                    return "failed";

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // x2 pads each byte to two digits, so 0x0A becomes "0a" rather than "a".
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch
            {
                return "failed";
            }
        }

    }
}
