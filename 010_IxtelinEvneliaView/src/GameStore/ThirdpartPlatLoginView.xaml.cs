/*
 * Code-behind for a dialog that gets a user's ID on a third-party store platform, bound to
 * VMThirdpartPlatLogin. On first load it picks a layout by platform: Gamersgate and Gog show a
 * text input, and Steam shows an embedded browser that navigates to the view model's URL. For
 * Steam, the ID is read from an encoded "/id/" segment in a frame URL as frames load. After that,
 * steamcommunity.com cookies are deleted through DeleteCookieVisitor. For the other platforms, the
 * typed ID is passed back. Every outcome is reported through RaiseLoginCompleteEvent, and closing
 * or cancelling reports an empty string.
 */
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using CefSharp;
using CefSharp.Wpf;
using CefSharp.Structs;
using CefSharp.Internals;
using CefSharp.Enums;
using System.IO;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Interaction logic for ThirdpartPlatLoginView.xaml
    /// </summary>
    public partial class ThirdpartPlatLoginView : UserControl
    {
        /// <summary>
        /// Assigned in the Loaded handler; the button handlers use it directly.
        /// </summary>
        VMThirdpartPlatLogin _vm;

        public ThirdpartPlatLoginView()
        {
            InitializeComponent();

            this.Loaded += ThirdpartPlatLoginView_Loaded;
        }

        void ThirdpartPlatLoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes setup run only on the first load, even if the control is loaded
            // again.
            this.Loaded -= ThirdpartPlatLoginView_Loaded;

            _vm = this.DataContext as VMThirdpartPlatLogin;
            if (_vm == null)
            {
                // Without the expected view model, no layout or login setup happens.
                return;
            }
            LoginInit();
            DoLoginAction();
        }

        #region 初始化及登录事件

        /// <summary>
        /// 根据提交的登录url初始化webbrowser和一些基本信息
        /// </summary>
        void LoginInit()
        {
            // Platform values other than these three leave the XAML layout and size unchanged.
            switch (_vm.Platform)
            {
                case ThirdpartWishlistPlatforms.Gamersgate:
                case ThirdpartWishlistPlatforms.Gog:
                    spInput.Visibility    = System.Windows.Visibility.Visible;
                    dpInputBtn.Visibility = System.Windows.Visibility.Visible;
                    web.Visibility        = System.Windows.Visibility.Collapsed;
                    this.Height           = 280;
                    this.Width            = 580;
                    break;
                case ThirdpartWishlistPlatforms.Steam:
                    spInput.Visibility    = System.Windows.Visibility.Collapsed;
                    dpInputBtn.Visibility = System.Windows.Visibility.Collapsed;
                    web.Visibility        = System.Windows.Visibility.Visible;
                    this.Height           = 650;
                    this.Width            = 1000;
                    break;
                default: break;
            }
        }

        void DoLoginAction()
        {
            switch (_vm.Platform)
            {
                case ThirdpartWishlistPlatforms.Gamersgate:
                    GamersGateLogin();
                    break;
                case ThirdpartWishlistPlatforms.Gog:
                    GogLogin();
                    break;
                case ThirdpartWishlistPlatforms.Steam:
                    SteamLogin();
                    break;
                default: break;

            }
        }

        /// <summary>
        /// 加载steam api之后注册相应事件
        /// </summary>
        void SteamLogin()
        {
            // The handler is attached before Address is set, so frames from the first navigation
            // are seen.
            web.Browser.FrameLoadStart += new EventHandler<FrameLoadStartEventArgs>((s, e) =>
            {
                // "%2Fid%2F" is the URL-encoded form of "/id/". For example, "...%2Fid%2Fabc&x=1"
                // gives startIndex at '%' and step 8, and the substring up to the next '&' is
                // "abc".
                if (e.Url.Contains("%2Fid%2F"))
                {
                    int startIndex = e.Url.IndexOf("%2Fid%2F");
                    int endIndex = e.Url.IndexOf('&', startIndex);
                    int step = "%2Fid%2F".Length;
                    string id = e.Url.Substring(startIndex + step, endIndex - startIndex - step);
                   

                    // The ID is reported first. Then cookies whose domain or path contains
                    // steamcommunity.com are deleted from the global CEF cookie store.
                    _vm.RaiseLoginCompleteEvent(id);
                    var deleteCookieVisitor = new DeleteCookieVisitor { Key = "steamcommunity.com" };
                   // If no global cookie manager is returned, the cookie deletion is skipped.
                   ICookieManager cookieManager = Cef.GetGlobalCookieManager();
                   if (cookieManager != null)
                   {
                       cookieManager.VisitAllCookies(deleteCookieVisitor);
                   }
                }
            });
            web.Browser.Address = _vm.Url;
        }

        /// <summary>
        /// 初始化GOG登录界面
        /// </summary>
        void GogLogin()
        {
            // GOG and GamersGate share one input layout, and only their platform-specific elements
            // are swapped.
            gog1.Visibility = System.Windows.Visibility.Visible;
            gog2.Visibility = System.Windows.Visibility.Visible;
            gg1.Visibility = System.Windows.Visibility.Collapsed;
            gg2.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 初始化GG登录界面
        /// </summary>
        void GamersGateLogin()
        {
            gg1.Visibility = System.Windows.Visibility.Visible;
            gg2.Visibility = System.Windows.Visibility.Visible;
            gog1.Visibility = System.Windows.Visibility.Collapsed;
            gog2.Visibility = System.Windows.Visibility.Collapsed;
        }
       
        #endregion

        #region 关闭按钮事件
        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
           // Closing reports an empty ID.
           _vm.RaiseLoginCompleteEvent(string.Empty);
        }

        #endregion

        #region GOG GG界面事件
       private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The input is trimmed, and blank input is ignored, which leaves the dialog open.
            if (!string.IsNullOrEmpty(txtId.Text.Trim()))
            {
                _vm.RaiseLoginCompleteEvent(txtId.Text.Trim());
            }
        }

       private void Button_Click_1(object sender, RoutedEventArgs e)
       {
           // Cancelling reports an empty ID, the same as closing.
           _vm.RaiseLoginCompleteEvent(string.Empty);
       }
        #endregion
    }
    /// <summary>
    /// Cookie清理类
    /// </summary>
    public class DeleteCookieVisitor : ICookieVisitor
     {
         /// <summary>
         /// Substring matched against each cookie's domain and path.
         /// </summary>
         public string Key
         {
             get;
             set;
         }


         public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
         {
             var key = Key ;
             // In CefSharp, returning false stops the visit, so an empty key deletes nothing.
             if (string.IsNullOrEmpty(key)) { return false; }
             // A null domain or path counts as empty. Matching uses Contains, so subdomains and
             // paths containing the key also match, and returning true keeps visiting every
             // remaining cookie.
             if ((cookie.Domain ?? string.Empty).Contains(key) || (cookie.Path ?? string.Empty).Contains(key))
             {
                 deleteCookie = true;
                 return true;
             }
             return true;
         }
     }
   
}
