/*
 * Hosts a CefSharp ChromiumWebBrowser as the content of a WPF content control and exposes it
 * through a read-only dependency property, so templates and bindings can reach the live browser.
 * Each instance first makes sure the process-wide CEF engine is started, then creates its own
 * browser and disposes it when the control is unloaded. Starting and stopping the engine are
 * static and shared by all instances. Startup is triggered from the constructor, but shutdown is
 * never called here, so the host application decides when the engine stops. Failures in startup,
 * shutdown and disposal are written to the log and not rethrown.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using CefSharp;
    using CefSharp.Wpf;
    using Ixtelin.Evnelia.Services;

    public class Chromium : ContentControl
    {
        /// <summary>
        /// The one browser this control owns: it is created in the constructor and again when the
        /// control is loaded after an unload, becomes both Content and Browser, and is disposed
        /// when the control is unloaded.
        /// </summary>
        private ChromiumWebBrowser _browser;

        /// <summary>
        /// Read-only registration, so the value can be set only through this key and not through
        /// BrowserProperty; the private Browser setter is the one place that does so.
        /// </summary>
        public static readonly DependencyPropertyKey BrowserPropertyKey = DependencyProperty.RegisterReadOnly("Browser", typeof(ChromiumWebBrowser), typeof(Chromium), (PropertyMetadata)new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The public identifier that callers use to read and bind to Browser.
        /// </summary>
        public static readonly DependencyProperty BrowserProperty = Chromium.BrowserPropertyKey.DependencyProperty;

        public Chromium()
        {
            // Must run before the browser is created, because the browser depends on the started
            // engine; the IsInitialized check inside makes constructing many instances start the
            // engine only once.
            InitCef();

            _browser = new ChromiumWebBrowser();
            _browser.LoadError += ChromiumWebBrowser_LoadError;
            Content = _browser;

            Browser = _browser;

            // Ties the browser's lifetime to the control's presence in the visual tree.
            Unloaded += Chromium_Unloaded;
            Loaded += Chromium_Loaded;
        }

        public ChromiumWebBrowser Browser
        {
            get { return (ChromiumWebBrowser)GetValue(BrowserProperty); }
            private set
            {
                SetValue(Chromium.BrowserPropertyKey, value);
            }
        }

        /// <summary>
        /// Starts CEF at most once per process. The subprocess, locales and log paths all point
        /// into a relative Cef folder. Any exception is logged and swallowed, so constructing a
        /// control does not throw even if the engine fails to start.
        /// </summary>
        public static void InitCef()
        {
            try
            {
                if (!Cef.IsInitialized)
                {
                    Cef.Initialize(new CefSettings()
                    {
                        BrowserSubprocessPath = "Cef\\CefSharp.BrowserSubprocess.exe",
                        LocalesDirPath = "Cef\\locales",
                        LogFile = "Cef\\cef.log",
                        LogSeverity = LogSeverity.Default
                    });
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("InitCef failed: {0}", ex), null, true);
            }
        }

        /// <summary>
        /// Stops the engine that every instance shares. An exception is logged and not rethrown, so
        /// a caller shutting down the application keeps going.
        /// </summary>
        public static void ShutdownCef()
        {
            try
            {
                Cef.Shutdown();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Chromium] [ShutdownCef] failed.\r\n{0}", ex), null, true);
            }
        }

        private void ChromiumWebBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.Aborted)
                return;

            var errorHtml = @"<!DOCTYPE html>" +
                                          "<html>" +
                                          "	<head>" +
                                          "		<meta charset=\"utf-8\" />" +
                                          "		<title></title>" +
                                          "		<style type=\"text/css\">" +
                                          "			*{margin: 0;padding: 0;}" +
                                          "			.clear{clear: both;}" +
                                          "			.error_info{position:fixed;width:100%;height:100%;padding: 10px;color: #fff;background:#000C00;}" +
                                          "			.error_info > div{margin-top: 10px;}" +
                                          "			.error_name,.error_con{float: left;}" +
                                          "			.error_name{margin-right: 10px;color: #0f0;}" +
                                          "			.error_con{color: #fff;}" +
                                          "		</style>" +
                                          "	</head>" +
                                          "	<body>" +
                                          "		<div class=\"error_info\">" +
                                          "			<div>" +
                                          "				<span class=\"error_name\">FailedUrl:</span>" +
                                          "				<span class=\"error_con\">" + e.FailedUrl + "</span>" +
                                          "				<div class=\"clear\"></div>" +
                                          "			</div>" +
                                          "			<div>" +
                                          "				<span class=\"error_name\">ErrorText:</span>" +
                                          "				<span class=\"error_con\">" + e.ErrorText + "</span>" +
                                          "				<div class=\"clear\"></div>" +
                                          "			</div>" +
                                          "			<div>" +
                                          "				<span class=\"error_name\">ErrorCode:</span>" +
                                          "				<span class=\"error_con\">" + e.ErrorCode + "</span>" +
                                          "				<div class=\"clear\"></div>" +
                                          "			</div>" +
                                          "		</div>" +
                                          "	</body>" +
                                          "</html>";

            _browser.LoadHtml(errorHtml, e.FailedUrl);
        }

        private void Chromium_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_browser != null)
            {
                try
                {
                    // A failure here is logged and swallowed, so unloading the control does not
                    // throw.
                    _browser.Dispose();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[Chromium] [Cef.Dispose] failed.\r\n{0}", ex), null, true);
                }

                _browser = null;
            }
        }

        private void Chromium_Loaded(object sender, RoutedEventArgs e)
        {
            if (_browser == null)
            {
                _browser = new ChromiumWebBrowser();
                _browser.LoadError += ChromiumWebBrowser_LoadError;
                Content = _browser;
                Browser = _browser;
            }
        }
    }
}
