/*
 * Shows Pro upgrade progress after activation: the licence expiry date and the download of the
 * 32-bit and 64-bit x264 components. Init starts both diagnoses and registers this object's
 * progress and completion callbacks. Those callbacks keep one ComponentDownloadInfo per source URI
 * in a shared dictionary, guarded by locking that dictionary. From it they compute summed byte
 * totals and decide whether any download is still running. When none is, the encoder list is
 * refreshed and a language notification is sent. The close command works only after upgrading has
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using ComponentsDiagnoser;
using System.Linq;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Model;
using Ixtelin.Component.FPSServiceEx;
using System.Runtime.CompilerServices;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM.Threading;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.ActivationInfoService;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMUpgrading : BaseViewModel
    {
        #region Field

        /// <summary>
        /// Keyed by the ScrUri of each report's single download entry; the latest report for a URI
        /// replaces the previous one.
        /// </summary>
        Dictionary<string, ComponentDownloadInfo> DownloadInfoDic;
        ComponentsDiagnoseSerivce x264_32Service,x264_64Service;
        DateTime expiredDate = DateTime.MinValue;
        double totalSize = 1.0d;
        double downloadSize = 0.0;
        /// <summary>
        /// Starts true so the dialog cannot be closed until Init or a completion report decides
        /// otherwise.
        /// </summary>
        bool isUpgrading = true;

        #endregion

        #region Property
        /// <summary>
        /// The setter raises the year, month, day and string forms, which are all derived from this
        /// value.
        /// </summary>
        public DateTime ExpiredDate
        {
            get
            {
                return expiredDate;
            }
            set
            {
                if (expiredDate != value)
                {
                    expiredDate = value;
                    RaisePropertyChanged("ExpiredYear");
                    RaisePropertyChanged("ExpiredMonth");
                    RaisePropertyChanged("ExpiredDay");
                    RaisePropertyChanged("ExpiredDateStr");
                }
            }
        }

        /// <summary>
        /// Formatted with the current culture's short date pattern.
        /// </summary>
        public string ExpiredDateStr
        {
            get
            {
                return expiredDate.ToShortDateString();
            }
        }

        public int ExpiredYear
        {
            get
            {
                return ExpiredDate.Year; 
            }
        }

        public int ExpiredMonth
        {
            get
            {
                return ExpiredDate.Month;
            }
        }

        public int ExpiredDay
        {
            get
            {
                return ExpiredDate.Day;
            }
        }

        /// <summary>
        /// Summed bytes over all tracked downloads, written by CalculateProgress; DownloadSize is
        /// the matching transferred total.
        /// </summary>
        public double TotalSize
        {
            get
            {
                return totalSize;
            }
            set
            {
                if (totalSize != value)
                {
                    totalSize = value;
                    RaisePropertyChanged("TotalSize");
                }
            }
        }

        public double DownloadSize
        {
            get
            {
                return downloadSize;
            }
            set
            {
                if (downloadSize != value)
                {
                    downloadSize = value;
                    RaisePropertyChanged("DownloadSize");
                }
            }
        }

        public bool IsUpgrading
        {
            get
            {
                return isUpgrading;
            }
            set
            {
                isUpgrading = value;
                RaisePropertyChanged("IsUpgrading");
            }
        }

        #endregion

        #region Close Command
        RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(() =>
                    {
                        // Ignored while components are still downloading, so the window stays open
                        // until IsUpgrading turns false.
                        if (!IsUpgrading)
                        {
                            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                        }
                    }));
            }
        }
        #endregion

        #region function

        /// <summary>
        /// The expiry date is loaded first. The dictionary must exist before Init because the
        /// download callbacks lock on it, and locking a null reference throws.
        /// </summary>
        public VMUpgrading()
        {
            GetActivationInfo();
            DownloadInfoDic = new Dictionary<string, ComponentDownloadInfo>();
            IsUpgrading = true;
            Init();
        }

        private void GetActivationInfo()
        {
            var service = new ActivationService();
            var info = service.GetActivationInfo();
            ExpiredDate = info.ExpiredDate;
        }      

        /// <summary>
        /// Sums every entry while holding the lock. For example, entries of 10 and 20 total with 5
        /// and 20 transferred give TotalSize 30 and DownloadSize 25.
        /// </summary>
        private void CalculateProgress()
        {
            lock (DownloadInfoDic)
            {
                double total = 0.0;
                double download = 0.0;
                foreach (var item in DownloadInfoDic)
                {
                    total += item.Value.TotalSize;
                    download += item.Value.TotalTransferedSize;
                }
                TotalSize = total;
                DownloadSize = download;
            }
        }

        /// <summary>
        /// Sets IsUpgrading true when any tracked entry is still Downloading, otherwise false. Only
        /// when false does it refresh the encoder list and send the configured language as a
        /// notification on the dispatcher.
        /// </summary>
        async private void DetectCompleteStatus()
        {
            lock (DownloadInfoDic)
            {
                bool isComplete = false;
                foreach (var item in DownloadInfoDic)
                {
                    // One entry in the Downloading state is enough to keep the upgrade running, so
                    // the loop stops at the first.
                    if (item.Value.Status == DownloadStatus.Downloading)
                    {
                        isComplete = true;
                        break;
                    }
                }
                IsUpgrading = isComplete;
            }
            // Read after the lock is released, so the awaited encoder query does not run while
            // holding it.
            if (!IsUpgrading)
            {
                await FPSService.Instance.GetEncoderListAsync();

                // Assumes the repository holds a UserConfig under this key; the cast yields null
                // for any other type.
                var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                DispatcherHelper.Invoke(() =>
                    {
                        MessengerInstance.Send(new NotificationMessage<LanguageType>(userConfig.Language));
                    });
            }
        }

        /// <summary>
        /// Progress reports are recorded and totals recomputed only when a report carries exactly
        /// one download entry; other reports are ignored.
        /// </summary>
        private void DownloadProgressChanged(object sender, ComponentDownloadInfo info)
        {
            lock (DownloadInfoDic)
            {
                if (info.Downlist.Count() == 1)
                {
                    if (DownloadInfoDic.ContainsKey(info.Downlist.ElementAt(0).ScrUri))
                    {
                        DownloadInfoDic[info.Downlist.ElementAt(0).ScrUri] = info;
                    }
                    else
                    {
                        DownloadInfoDic.Add(info.Downlist.ElementAt(0).ScrUri, info);
                    }
                    CalculateProgress();
                }
            }
        }

        /// <summary>
        /// Completion reports with exactly one entry are stored and trigger the completion check.
        /// Errors count only if the sender is a diagnose service that is not retrying; during a
        /// retry the previous entry stays, so a pending retry does not end the upgrade.
        /// </summary>
        private void DownloadProgressComplete(object sender, ComponentDownloadInfo info)
        {
            lock (DownloadInfoDic)
            {
                if (info.Downlist.Count() == 1)
                {
                    if (info.Status == DownloadStatus.Completed)
                    {
                        if (DownloadInfoDic.ContainsKey(info.Downlist.ElementAt(0).ScrUri))
                        {
                            DownloadInfoDic[info.Downlist.ElementAt(0).ScrUri] = info;
                        }
                        else
                        {
                            DownloadInfoDic.Add(info.Downlist.ElementAt(0).ScrUri, info);
                        }
                        DetectCompleteStatus();
                    }
                    else if (info.Status == DownloadStatus.Error)
                    {
                        var service = sender as ComponentsDiagnoseSerivce;
                        if (service != null && !service.InRetrying)
                        {
                            if (DownloadInfoDic.ContainsKey(info.Downlist.ElementAt(0).ScrUri))
                            {
                                DownloadInfoDic[info.Downlist.ElementAt(0).ScrUri] = info;
                            }
                            else
                            {
                                DownloadInfoDic.Add(info.Downlist.ElementAt(0).ScrUri, info);
                            }
                            DetectCompleteStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both diagnoses are awaited in sequence, 32-bit then 64-bit, with the same callbacks. The
        /// final true argument is passed through unchanged.
        /// </summary>
        async private void Init()
        {
            x264_32Service = await ComponentsDiagnoseManager.Instance.DiagnoseX264_32(DownloadProgressChanged, DownloadProgressComplete, true);

            x264_64Service = await ComponentsDiagnoseManager.Instance.DiagnoseX264_64(DownloadProgressChanged, DownloadProgressComplete, true);

            // If either service is missing, upgrading stops so the window can close. Otherwise it
            // stays on while either diagnosis reports a false result.
            if (x264_32Service != null && x264_64Service != null)
            {
                IsUpgrading = !x264_32Service.Info.DiagnoseResult || !x264_64Service.Info.DiagnoseResult;
            }
            else
            {
                IsUpgrading = false;
            }
        }
        #endregion
    }
}
