/*
 * Shows a coupon page in an embedded browser for the signed-in user. ViewLoaded hooks the
 * browser's load events, writes the user's encrypted login into a global CEF cookie, then
 * navigates to the stored URL or reloads it. The event handlers switch to the UI dispatcher and
 * turn loads of that exact URL into the view's Loaded or LoadFail status. They read the shared
 * _view field, which ViewUnloaded clears before unhooking, so late callbacks do nothing.
 */
using CefSharp;
using CefSharp.Wpf;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Storage;
using Ixtelin.VR.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMCoupon : BaseViewModel
    {
        private ICouponView _view;
        /// <summary>
        /// Compared as an exact string with browser addresses and event URLs, so a redirect to
        /// another address counts as a different page.
        /// </summary>
        private string _url;

        public VMCoupon()
        {

        }

        public VMCoupon(string url)
        {
            _url = url;
        }

        public const string LoadFailedMessageKeyPropertyName = "LoadFailedMessageKey";
        private string _loadFailedMessageKey;
        public string LoadFailedMessageKey
        {
            get
            {
                return _loadFailedMessageKey;
            }
            set
            {
                if (_loadFailedMessageKey == value)
                {
                    return;
                }

                _loadFailedMessageKey = value;
                RaisePropertyChanged(LoadFailedMessageKeyPropertyName);
            }
        }

        /// <summary>
        /// As an async void method, it lets the caller go on before navigation starts. A null view
        /// still replaces any previously stored view.
        /// </summary>
        public async void ViewLoaded(ICouponView view)
        {
            _view = view;
            if (view == null)
            {
                return;
            }

            var browser = view.Browser;
            browser.Browser.FrameLoadStart += Browser_FrameLoadStart;
            browser.Browser.LoadError += Browser_LoadError;
            view.Status = CouponViewStatuses.Loading;

            // 设置登陆
            var authentication = CreateAuthentication();
            // The cookie is awaited before Address is set, so the first request for the page
            // already carries the login.
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager != null)
            {
                await cookieManager.SetCookieAsync("http://.accounts.example", new Cookie()
                {
                    Domain = "",        // 取消进入咨询页面后登录状态消失的问题
                    Name = "s",        // 通行证域名上保存登录信息的cookieName，这儿不改
                    Value = authentication,
                    Expires = DateTime.Now.AddHours(2),    // 快到过期时间了CefSharp会自动更新
                });
            }

            // Setting a new address navigates on its own. When the browser is already on the URL,
            // the load is stopped and the page is reloaded with the cache ignored.
            if (browser.Browser.Address != _url)
            {
                browser.Browser.Address = _url;
            }
            else
            {
                browser.Browser.Stop();
                await Task.Delay(1);    // 点击“刷新”按钮时，会把IsLoading先设置成1然后设置成0，导致这儿没停下来，需要让当前的线程让出让其他线程运行的机会
                if (browser.Browser.ReloadCommand != null && browser.Browser.ReloadCommand.CanExecute(null))
                {
                    browser.Browser.Reload(true);
                }
            }
        }

        public void ViewUnloaded()
        {
            // The field is cleared before unhooking, so callbacks already queued on the dispatcher
            // find null and leave the view alone.
            var view = _view;
            _view = null;
            if (view != null)
            {
                view.Browser.Browser.FrameLoadStart -= Browser_FrameLoadStart;
                view.Browser.Browser.LoadError -= Browser_LoadError;
            }
        }

        /// <summary>
        /// Builds the login token from the current user's server ID and token as a small JSON
        /// object. It is encrypted with Rijndael in CBC mode, using fixed key and IV strings, and
        /// returned as Base64. MainStorage must hold a current user.
        /// </summary>
        public static string CreateAuthentication()
        {
            IxtelinUser currentUser = Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.CurrentUser;
            string userInfoJson = string.Format("{{\"uuid\":\"{0}\", \"token\":\"{1}\"}}", currentUser.ServerID, currentUser.ServerToken);
            byte[] dataBytes = Encoding.UTF8.GetBytes(userInfoJson);
            byte[] privateKeyBytes = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
            byte[] iVBytes = Encoding.UTF8.GetBytes("IV_PLACEHOLDER00");
            using (var managed = System.Security.Cryptography.Rijndael.Create())
            {
                managed.Mode = System.Security.Cryptography.CipherMode.CBC;
                using (var transform = managed.CreateEncryptor(privateKeyBytes, iVBytes))
                {
                    return Convert.ToBase64String(transform.TransformFinalBlock(dataBytes, 0, dataBytes.Length));
                }
            }
        }

        /// <summary>
        /// URL-encoded form of the same token for query strings; an empty token gives an empty
        /// string.
        /// </summary>
        public static string CreateAuthenticationUrlParameter()
        {
            var s = CreateAuthentication();
            if(string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            return s.UrlEncode();
        }

        /// <summary>
        /// Aborted loads, such as those cut off by Stop in ViewLoaded, are ignored. Other errors
        /// count only when the failed URL is the coupon page itself.
        /// </summary>
        void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }

            // CEF raises these events off the WPF UI thread, so the view and the bound property
            // are changed through the UI dispatcher.
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    var view = _view;
                    if (view == null)
                    {
                        return;
                    }

                    if (e.FailedUrl == _url)
                    {
                        view.Status = CouponViewStatuses.LoadFail;
                        LoadFailedMessageKey = "GameStore_CouponPageLoadFailed";
                        return;
                    }
                })
            );
        }

        /// <summary>
        /// The page is marked Loaded as soon as a frame starts loading the exact URL, not when
        /// loading finishes, and an earlier failure message is cleared.
        /// </summary>
        void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    var view = _view;
                    if (view == null)
                    {
                        return;
                    }

                    if (e.Url == _url)
                    {
                        view.Status = CouponViewStatuses.Loaded;
                        LoadFailedMessageKey = string.Empty;
                        return;
                    }
                })
            );
        }
    }
}
