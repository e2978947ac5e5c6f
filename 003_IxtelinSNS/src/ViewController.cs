/*
 * Creates a centred, resizable WPF window whose content is a ChromiumWebBrowser for sign-in pages,
 * and disposes that browser once the window closes. Both constructors build the window the same
 * way; the sized one then overrides its dimensions.
 */
using System;
using System.Windows;
using CefSharp.Wpf;

namespace Ixtelin.SNS
{
    internal class ViewController
    {
        internal Window OAuthWindow { get; private set; }

        /// <summary>
        /// The browser that shows the sign-in pages, the window's content.
        /// </summary>
        internal ChromiumWebBrowser OAuthWebBrowser { get; private set; }

        internal ViewController()
        {
            CreateAOuthWindow();
        }

        internal ViewController(Size OAuthWindowSize)
        {
            CreateAOuthWindow(OAuthWindowSize);
        }

        private void CreateAOuthWindow()
        {
            this.OAuthWebBrowser = new ChromiumWebBrowser();
            this.OAuthWindow = new ContentWindow()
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

        /// <summary>
        /// Called when [O auth window closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void OAuthWindow_Closed(object sender, EventArgs e)
        {
            // Detaches the handler so the window no longer holds a reference to this controller
            // after closing.
            this.OAuthWindow.Closed -= new EventHandler(OAuthWindow_Closed);
            // Queues disposal on the window's dispatcher so it runs after the Closed event
            // finishes, and swallows any exception so the close cannot fail.
            OAuthWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.OAuthWebBrowser.Dispose();
                }
                catch
                { }
            }));
        }

        private void CreateAOuthWindow(Size OAuthWindowSize)
        {
            CreateAOuthWindow();

            // A zero width means no size was given, so the window keeps its default size; the
            // height is not checked.
            if (OAuthWindowSize.Width != 0)
            {
                this.OAuthWindow.Width = OAuthWindowSize.Width;
                this.OAuthWindow.Height = OAuthWindowSize.Height;
            }
        }

    }
}
