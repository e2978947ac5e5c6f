/*
 * Exposes four commands that all work from one fixed site address: two open a Facebook or Twitter
 * share page for it in the browser, one copies it to the clipboard, and one opens the address
 * itself. Each command is built the first time its property is read and then cached in a backing
 * field, so every binding gets the same instance. Every action catches its exception and logs it,
 * so a failed browser launch or clipboard write never reaches the UI. Every can-execute check
 * returns true, so the commands stay enabled.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows.Forms;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMOSVRMain : BaseNavigationViewModel
    {
        /// <summary>
        /// Placed unescaped into the query string of both share URLs as well as opened and copied
        /// as is.
        /// </summary>
        const string OSVRUrl = "http://www.osvr.com/";

        public VMOSVRMain() : base()
        {
            Index = 2;
        }

        #region Fackbook Share

        private RelayCommand facebookShareCommand;
        /// <summary>
        /// Builds the command on first read and reuses it afterwards.
        /// </summary>
        public RelayCommand FacebookShareCommand => facebookShareCommand ?? (facebookShareCommand = new RelayCommand(ExecuteFacebookShareCommand, CanExecuteFacebookShareCommand));

        /// <summary>
        /// Virtual, so a subclass can share a different target.
        /// </summary>
        protected virtual void ExecuteFacebookShareCommand()
        {
            string url = string.Format("https://www.facebook.com/sharer.php?u={0}", OSVRUrl);
            try
            {
                // Hands the URL to the system to open; a failure such as having no handler for the
                // URL is logged instead of thrown.
                Process.Start(url);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + e, null, true);
            }
        }
        protected virtual bool CanExecuteFacebookShareCommand()
        {
            return true;
        }

        #endregion
        #region Twitter Share

        private RelayCommand twitterShareCommand;
        public RelayCommand TwitterShareCommand => twitterShareCommand ?? (twitterShareCommand = new RelayCommand(ExecuteTwitterShareCommand, CanExecuteTwitterShareCommand));

        protected virtual void ExecuteTwitterShareCommand()
        {
            string url = string.Format("https://twitter.com/intent/tweet?url={0}&text={1}", OSVRUrl, "");
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Open Browser Failed " + e, null, true);
            }
        }
        protected virtual bool CanExecuteTwitterShareCommand()
        {
            return true;
        }

        #endregion
        #region Copy Link

        private RelayCommand copyLinkCommand;
        public RelayCommand CopyLinkCommand => copyLinkCommand ?? (copyLinkCommand = new RelayCommand(ExecuteCopyLinkCommand, CanExecuteCopyLinkCommand));

        private void ExecuteCopyLinkCommand()
        {
            try
            {
                // The clipboard belongs to the whole system and can refuse the write while another
                // process holds it, so the call is guarded.
                Clipboard.SetText(OSVRUrl);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog("Clipboard.SetText Failed " + e, null, true);
            }
        }
        private bool CanExecuteCopyLinkCommand()
        {
            return true;
        }
        #endregion
        #region Find Out More

        private RelayCommand _findOutMoreCommand;
        /// <summary>
        /// Unlike the other three command properties, this one is typed as ICommand.
        /// </summary>
        public ICommand FindOutMoreCommand => _findOutMoreCommand ?? (_findOutMoreCommand = new RelayCommand(FindOutMore, CanFindOutMore));

        private void FindOutMore()
        {
            try
            {
                Process.Start(OSVRUrl);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("Open Web Browser failed: {0}", e), null, true);
            }
        }

        private bool CanFindOutMore()
        {
            return true;
        }
        #endregion
    }
}
