/*
 * Setting Url runs Load, which cancels the load in flight and clears Bitmap. It then either sets
 * Status to NotLoad for an empty url, or sets Loading and passes the url to the overridable
 * CallLoadBitmapMethod. Both load helpers end in StartLoad, which stores a new token in
 * _loadCancellation and asks AsyncBitmapLoader.Default for the bitmap, giving it a callback and
 * this control's Dispatcher. The callback applies a result only while its token is still current
 * and Url is unchanged; it then sets Bitmap and Status or reports the failure.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Shows the image at Url (a web address or a local path), loaded off the UI thread through
    /// AsyncBitmapLoader; Status follows the load. Subclasses choose where a url is loaded from
    /// (CallLoadBitmapMethod) and learn of images fetched from the web (OnWebBitmapLoaded).
    /// </summary>
    public class WebImage : Control
    {
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register(
            nameof(Url), typeof(string), typeof(WebImage),
            new PropertyMetadata(null, (d, e) => ((WebImage)d).Load()));

        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            nameof(Stretch), typeof(Stretch), typeof(WebImage), new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// Read-only keys: any code can read Bitmap and Status, but only this class can set them.
        /// </summary>
        private static readonly DependencyPropertyKey BitmapPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Bitmap), typeof(ImageSource), typeof(WebImage), new PropertyMetadata(null));

        public static readonly DependencyProperty BitmapProperty = BitmapPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey StatusPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Status), typeof(WebImageStatuses), typeof(WebImage),
            new PropertyMetadata(WebImageStatuses.NotLoad, (d, e) => ((WebImage)d).OnStatusChanged((WebImageStatuses)e.OldValue, (WebImageStatuses)e.NewValue)));

        public static readonly DependencyProperty StatusProperty = StatusPropertyKey.DependencyProperty;

        /// <summary>
        /// Token of the load in flight; null when none is running or once its result has been
        /// applied.
        /// </summary>
        private CancellationTokenSource _loadCancellation;

        static WebImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WebImage), new FrameworkPropertyMetadata(typeof(WebImage)));
        }

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public ImageSource Bitmap
        {
            get { return (ImageSource)GetValue(BitmapProperty); }
            private set { SetValue(BitmapPropertyKey, value); }
        }

        public WebImageStatuses Status
        {
            get { return (WebImageStatuses)GetValue(StatusProperty); }
            private set { SetValue(StatusPropertyKey, value); }
        }

        public static void PrintLog(string message)
        {
            UtilityHelper.PrintLog(message, null, true);
        }

        protected virtual void OnStatusChanged(WebImageStatuses oldValue, WebImageStatuses newValue)
        {
        }

        /// <summary>
        /// Loads url: web addresses through LoadWebBitmap, anything else as a local file.
        /// </summary>
        protected virtual void CallLoadBitmapMethod(string url)
        {
            // A string that cannot form a Uri throws here; Load catches it, logs and sets
            // LoadFailed.
            Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                LoadWebBitmap(url);
                return;
            }

            LoadLocalBitmap(url, BitmapCreateOptions.None);
        }

        protected virtual void OnWebBitmapLoaded(string url, BitmapImage bitmap)
        {
        }

        protected void LoadWebBitmap(string url)
        {
            // Uses UriKind.Absolute, so a relative url passed straight to this method throws.
            StartLoad(url, new AsyncBitmapRequest { UriSource = new Uri(url, UriKind.Absolute) }, true);
        }

        protected void LoadLocalBitmap(string url, BitmapCreateOptions createOptions)
        {
            StartLoad(url, new AsyncBitmapRequest { UriSource = new Uri(url, UriKind.RelativeOrAbsolute), CreateOptions = createOptions }, false);
        }

        private void Load()
        {
            CancelLoad();
            Bitmap = null;

            var url = Url;
            if (string.IsNullOrEmpty(url))
            {
                Status = WebImageStatuses.NotLoad;
                return;
            }

            Status = WebImageStatuses.Loading;
            try
            {
                // Only errors thrown while starting the load arrive here; later failures come
                // through StartLoad's callback.
                CallLoadBitmapMethod(url);
            }
            catch (Exception ex)
            {
                PrintLog(string.Format("[WebImage] load {0} failed: {1}", url, ex));
                Status = WebImageStatuses.LoadFailed;
            }
        }

        private void StartLoad(string url, AsyncBitmapRequest request, bool fromWeb)
        {
            // Cancels again so that a subclass calling a Load*Bitmap method twice keeps only the
            // newer request.
            CancelLoad();
            var cancellation = _loadCancellation = new CancellationTokenSource();

            AsyncBitmapLoader.Default.LoadAsync(request, result =>
            {
                // For example, Url changes from "a" to "b": Load replaced the token, so a late
                // result for "a" is dropped.
                if (cancellation != _loadCancellation || url != Url)
                {
                    return;
                }
                // Cleared so that a later CancelLoad doesn't cancel a load that has already
                // finished.
                _loadCancellation = null;

                if (result.IsSuccessStatus && result.Bitmap != null)
                {
                    Bitmap = result.Bitmap;
                    Status = WebImageStatuses.Loaded;
                    if (fromWeb)
                    {
                        OnWebBitmapLoaded(url, result.Bitmap);
                    }
                }
                else if (result.Status != AsyncBitmapStatuses.Cancel)
                {
                    PrintLog(string.Format("[WebImage] load {0} failed: {1}", url, result.Description));
                    Status = WebImageStatuses.LoadFailed;
                }
            }, cancellation.Token, Dispatcher);
        }

        private void CancelLoad()
        {
            if (_loadCancellation != null)
            {
                _loadCancellation.Cancel();
                _loadCancellation = null;
            }
        }
    }
}
