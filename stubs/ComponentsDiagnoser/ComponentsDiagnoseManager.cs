// Stand-in for the maker's codec component diagnoser (ComponentsDiagnoser): checks that a codec library the program
// describes (005 X264_32Component / X264_64Component) is in place beside the program, and when it is missing and a
// download is asked for, copies it from the description's DownloadUri (any URL or path WebClient reads), reporting
// progress and the end through the callbacks. With no DownloadUri the download ends in Error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model;

namespace ComponentsDiagnoser
{
    public enum DownloadStatus
    {
        Waiting,
        Downloading,
        Completed,
        Error
    }

    public class DownloadItem
    {
        /// <summary>Where the file comes from (the component's name when it has no source).</summary>
        public string ScrUri { get; set; }
        public string DestPath { get; set; }
    }

    public class ComponentDownloadInfo
    {
        public DownloadStatus Status { get; set; }
        public double TotalSize { get; set; }
        public double TotalTransferedSize { get; set; }
        public IEnumerable<DownloadItem> Downlist { get; set; }
    }

    public class ComponentsDiagnoseSerivce
    {
        public ComponentDiagnoseInfo Info { get; private set; }
        public string FilePath { get; private set; }
        /// <summary>True while a failed download is tried again.</summary>
        public bool InRetrying { get; private set; }

        internal ComponentsDiagnoseSerivce(ComponentDiagnoseInfo info)
        {
            Info = info;
            FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, info.FileDir ?? string.Empty, info.Name ?? string.Empty);
        }

        internal void Diagnose()
        {
            Info.DiagnoseResult = !string.IsNullOrEmpty(Info.Name) && File.Exists(FilePath);
        }

        internal async Task DownloadAsync(EventHandler<ComponentDownloadInfo> progress, EventHandler<ComponentDownloadInfo> complete)
        {
            var item = new DownloadItem { ScrUri = string.IsNullOrEmpty(Info.DownloadUri) ? Info.Name : Info.DownloadUri, DestPath = FilePath };
            var state = new ComponentDownloadInfo { Status = DownloadStatus.Downloading, Downlist = new[] { item } };
            for (int attempt = 0; attempt < 2; attempt++)
            {
                InRetrying = attempt > 0;
                if (string.IsNullOrEmpty(Info.DownloadUri))
                    break;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    using (var client = new WebClient())
                    {
                        client.DownloadProgressChanged += (s, e) =>
                        {
                            state.TotalSize = e.TotalBytesToReceive;
                            state.TotalTransferedSize = e.BytesReceived;
                            progress?.Invoke(this, state);
                        };
                        await client.DownloadFileTaskAsync(new Uri(Info.DownloadUri, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(Info.DownloadUri) : new Uri(Path.GetFullPath(Info.DownloadUri)), FilePath);
                    }
                    Diagnose();
                    if (Info.DiagnoseResult)
                    {
                        InRetrying = false;
                        state.Status = DownloadStatus.Completed;
                        state.TotalTransferedSize = state.TotalSize = new FileInfo(FilePath).Length;
                        complete?.Invoke(this, state);
                        return;
                    }
                }
                catch (Exception e) when (e is WebException || e is IOException || e is UriFormatException || e is UnauthorizedAccessException || e is ArgumentException)
                {
                }
            }
            InRetrying = false;
            state.Status = DownloadStatus.Error;
            complete?.Invoke(this, state);
        }
    }

    public class ComponentsDiagnoseManager
    {
        private static readonly ComponentsDiagnoseManager instance = new ComponentsDiagnoseManager();

        public static ComponentsDiagnoseManager Instance { get { return instance; } }

        private ComponentsDiagnoseManager()
        {
        }

        public Task<ComponentsDiagnoseSerivce> DiagnoseX264_32(EventHandler<ComponentDownloadInfo> progress, EventHandler<ComponentDownloadInfo> complete, bool downloadIfMissing)
        {
            return Diagnose(new X264_32Component(), progress, complete, downloadIfMissing);
        }

        public Task<ComponentsDiagnoseSerivce> DiagnoseX264_64(EventHandler<ComponentDownloadInfo> progress, EventHandler<ComponentDownloadInfo> complete, bool downloadIfMissing)
        {
            return Diagnose(new X264_64Component(), progress, complete, downloadIfMissing);
        }

        /// <summary>Diagnoses the component; when it is missing and downloadIfMissing, starts its download (the callbacks
        /// tell how it goes) and hands the service back at once.</summary>
        public Task<ComponentsDiagnoseSerivce> Diagnose(IComponentDiagnoseItem component, EventHandler<ComponentDownloadInfo> progress, EventHandler<ComponentDownloadInfo> complete, bool downloadIfMissing)
        {
            var service = new ComponentsDiagnoseSerivce(component.GetInfo());
            service.Diagnose();
            if (!service.Info.DiagnoseResult && downloadIfMissing)
            {
                var item = new DownloadItem { ScrUri = string.IsNullOrEmpty(service.Info.DownloadUri) ? service.Info.Name : service.Info.DownloadUri, DestPath = service.FilePath };
                progress?.Invoke(service, new ComponentDownloadInfo { Status = DownloadStatus.Downloading, Downlist = new[] { item } });
                Task.Run(() => service.DownloadAsync(progress, complete));
            }
            return Task.FromResult(service);
        }
    }
}
