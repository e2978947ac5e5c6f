/*
 * Backs an introduction page offering one fixed address held in OSVRUrl: share it on Facebook or
 * Twitter, copy it to the clipboard, or open it. Each command is created on first access and is
 * always enabled. Each action catches its own exceptions and logs them through
 * UtilityHelper.PrintLog, so a failing browser launch or clipboard call never reaches the UI.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class VMIntroduction : BaseViewModel
    {
        #region const
        /// <summary>
        /// The single address used by every command, both opened directly and embedded in the share
        /// links.
        /// </summary>
        private const string OSVRUrl = "http://www.osvr.com/";
        #endregion // const

        #region Commands

        #region FacebookShareCommand

        private RelayCommand facebookShareCommand;

        public RelayCommand FacebookShareCommand
        {
            get
            {
                // Created once on first read and reused afterwards.
                if (facebookShareCommand == null)
                    facebookShareCommand = new RelayCommand(ExecuteFacebookShareCommand, CanExecuteFacebookShareCommand);
                return facebookShareCommand;
            }
        }
        /// <summary>
        /// Protected and virtual, so a subclass can change how sharing works; the base version
        /// formats the constant into the share address as its u parameter and hands it to
        /// Process.Start, and any launch failure is logged and otherwise ignored.
        /// </summary>
        protected virtual void ExecuteFacebookShareCommand()
        {
            string facebookShareUrl = string.Format("https://www.facebook.com/sharer.php?u={0}", OSVRUrl);
            try
            {
                Process.Start(facebookShareUrl);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + ex);
            }
        }

        protected virtual bool CanExecuteFacebookShareCommand()
        {
            return true;
        }

        #endregion

        #region TwitterShareCommand

        private RelayCommand twitterShareCommand;

        public RelayCommand TwitterShareCommand
        {
            get
            {
                if (twitterShareCommand == null)
                    twitterShareCommand = new RelayCommand(ExecuteTwitterShareCommand, CanExecuteTwitterShareCommand);
                return twitterShareCommand;
            }
        }

        protected virtual void ExecuteTwitterShareCommand()
        {
            // The text parameter is filled with an empty string, so only the url parameter carries
            // content.
            string twitterShareUrl = string.Format("https://twitter.com/intent/tweet?url={0}&text={1}", OSVRUrl, "");

            try
            {
                Process.Start(twitterShareUrl);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + ex);
            }
        }

        protected virtual bool CanExecuteTwitterShareCommand()
        {
            return true;
        }

        #endregion

        #region CopyLinkCommand

        private RelayCommand copyLinkCommand;

        public RelayCommand CopyLinkCommand
        {
            get
            {
                if (copyLinkCommand == null)
                    copyLinkCommand = new RelayCommand(ExecuteCopyLinkCommand, CanExecuteCopyLinkCommand);
                return copyLinkCommand;
            }
        }

        private void ExecuteCopyLinkCommand()
        {
            try
            {
                // Clipboard.SetText can throw when the clipboard is unavailable, for example while
                // another process holds it; that exception is caught and logged.
                Clipboard.SetText(OSVRUrl);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("Clipboard.SetText Failed " + ex);
            }
        }

        private bool CanExecuteCopyLinkCommand()
        {
            return true;
        }

        #endregion

        #region FindOutMoreCommand

        private RelayCommand _findOutMoreCommand;

        /// <summary>
        /// Gets the FindOutMoreCommand.
        /// </summary>
        public ICommand FindOutMoreCommand
        {
            get
            {
                return _findOutMoreCommand
                    ?? (_findOutMoreCommand = new RelayCommand(
                                          FindOutMore, CanFindOutMore));
            }
        }

        /// <summary>
        /// Method to invoke when the FindOutMoreCommand command is executed.
        /// </summary>
        private void FindOutMore()
        {
            try
            {
                // Opens the constant directly instead of a share link.
                Process.Start(OSVRUrl);
            }
            catch(Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("Open Web Browser failed: {0}", ex));
            }
        }

        /// <summary>
        /// Method to check whether the FindOutMoreCommand command can be executed.
        /// </summary>
        private bool CanFindOutMore()
        {
            return true;
        }

        #endregion // FindOutMoreCommand

        #endregion
    }
}
