// Stand-in for CefSharp.Wpf's ChromiumWebBrowser (a WPF control) and its load events: compile-only, no page is
// ever loaded or rendered, so the events are declared but never raised.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp
{
    public enum CefErrorCode
    {
        Aborted = -3
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(string failedUrl, CefErrorCode errorCode, string errorText)
        {
            FailedUrl = failedUrl;
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        public string FailedUrl { get; private set; }

        public CefErrorCode ErrorCode { get; private set; }

        public string ErrorText { get; private set; }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IDisposable
    {
        /// <summary>The address shown; setting it would start loading that page.</summary>
        public string Address { get; set; }

        /// <summary>The title of the page shown.</summary>
        public string Title { get; set; }

        public ICommand ReloadCommand { get; set; }

        public bool IsDisposed { get; private set; }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event DependencyPropertyChangedEventHandler TitleChanged;

        public void Stop()
        {
        }

        public void Reload(bool ignoreCache)
        {
        }

        public void LoadHtml(string html, string url)
        {
        }

        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
