using System;
using System.Windows;
using CefSharp.Wpf;

namespace Ixtelin.CloudDrive
{
    /// <summary>
    /// The login window of a cloud drive: a window whose content is a browser; the client sets the
    /// browser's Address to the authorize page and watches its loads (or title) for the answer.
    /// </summary>
    internal class ViewController
    {
        internal Window OAuthWindow { get; private set; }

        internal ChromiumWebBrowser OAuthWebBrowser { get; private set; }

        internal ViewController()
        {
            CreateAOuthWindow();
        }

        internal ViewController(Size OAuthWindowSize)
        {
            CreateAOuthWindow();

            if (OAuthWindowSize.Width != 0)
            {
                this.OAuthWindow.Width = OAuthWindowSize.Width;
                this.OAuthWindow.Height = OAuthWindowSize.Height;
            }
        }

        private void CreateAOuthWindow()
        {
            this.OAuthWebBrowser = new ChromiumWebBrowser();
            this.OAuthWindow = new Window()
            {
                SizeToContent = SizeToContent.Manual,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Normal,
                WindowStyle = WindowStyle.SingleBorderWindow,
                ResizeMode = ResizeMode.CanResize,
                Title = "Ixtelin Cortex",
                Content = this.OAuthWebBrowser
            };
            this.OAuthWindow.Closed += new EventHandler(OAuthWindow_Closed);
        }

        private void OAuthWindow_Closed(object sender, EventArgs e)
        {
            this.OAuthWindow.Closed -= new EventHandler(OAuthWindow_Closed);
            this.OAuthWebBrowser.Dispose();
        }
    }
}
