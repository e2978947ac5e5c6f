// Stand-in for the maker's feedback reporting (Ixtelin.Storage.Feedback): sends a report with its supplemental files
// to the sign-in server stand-in on a background worker, reporting progress per file. The completed callback's Result
// is "Submit Failed" or the report id.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using Ixtelin.Storage.Feedback;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Storage.Feedback
{
    public enum FeedbackProduct
    {
        Emily
    }

    public enum FeedbackCategory
    {
        General,
        Crash
    }
}

namespace Ixtelin.Storage
{
    public partial class MainStorage
    {
        public const string SubmitFailed = "Submit Failed";

        public void SubmitFeedbackReport(FeedbackProduct product, FeedbackCategory category, string title, string description,
            bool includeSystemInfo, string productVersion, string[] supplementalFiles,
            ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler completed)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            if (progressChanged != null)
                worker.ProgressChanged += progressChanged;
            if (completed != null)
                worker.RunWorkerCompleted += completed;
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    var files = new JArray();
                    string[] paths = supplementalFiles ?? new string[0];
                    for (int i = 0; i < paths.Length; i++)
                    {
                        if (File.Exists(paths[i]))
                            files.Add(new JObject { ["name"] = Path.GetFileName(paths[i]), ["content"] = Convert.ToBase64String(File.ReadAllBytes(paths[i])) });
                        worker.ReportProgress((i + 1) * 90 / Math.Max(1, paths.Length));
                    }
                    var report = new JObject
                    {
                        ["product"] = product.ToString(),
                        ["category"] = category.ToString(),
                        ["title"] = title,
                        ["description"] = description,
                        ["version"] = productVersion,
                        ["account"] = CurrentUser == null ? null : CurrentUser.EMailAddress,
                        ["files"] = files
                    };
                    if (includeSystemInfo)
                        report["system"] = new JObject { ["os"] = Environment.OSVersion.ToString(), ["is64Bit"] = Environment.Is64BitOperatingSystem, ["clr"] = Environment.Version.ToString() };
                    Answer answer = Call(HttpMethod.Post, "storage/feedback", report, Token());
                    worker.ReportProgress(100);
                    e.Result = answer.Status == LoginStatus.Successful && answer.Json != null ? (object)(string)answer.Json["id"] : SubmitFailed;
                }
                catch (Exception)
                {
                    e.Result = SubmitFailed;
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
