/*
 * Holds the description of a bitmap as dependency properties and packs those values into an
 * AsyncBitmapRequest; nothing in this class reads or decodes image data. Because the values are
 * dependency properties, they can be set from XAML or by binding. GetAsyncBitmapRequest reads the
 * values current at the moment of the call, so changes made later do not reach a request that was
 * already created.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// An image source that AsyncImage loads off the UI thread through AsyncBitmapLoader: it only describes the
    /// bitmap (uri or stream, decode size, create options) and hands that on as an AsyncBitmapRequest.
    /// </summary>
    public class AsyncBitmapSource : BitmapSource
    {
        public static readonly DependencyProperty BaseUriProperty = DependencyProperty.Register(
            nameof(BaseUri), typeof(Uri), typeof(AsyncBitmapSource), new PropertyMetadata(null));

        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(
            nameof(UriSource), typeof(Uri), typeof(AsyncBitmapSource), new PropertyMetadata(null));

        public static readonly DependencyProperty StreamSourceProperty = DependencyProperty.Register(
            nameof(StreamSource), typeof(Stream), typeof(AsyncBitmapSource), new PropertyMetadata(null));

        public static readonly DependencyProperty CreateOptionsProperty = DependencyProperty.Register(
            nameof(CreateOptions), typeof(BitmapCreateOptions), typeof(AsyncBitmapSource), new PropertyMetadata(BitmapCreateOptions.None));

        public static readonly DependencyProperty DecodePixelWidthProperty = DependencyProperty.Register(
            nameof(DecodePixelWidth), typeof(int), typeof(AsyncBitmapSource), new PropertyMetadata(0));

        public static readonly DependencyProperty DecodePixelHeightProperty = DependencyProperty.Register(
            nameof(DecodePixelHeight), typeof(int), typeof(AsyncBitmapSource), new PropertyMetadata(0));

        public Uri BaseUri
        {
            get { return (Uri)GetValue(BaseUriProperty); }
            set { SetValue(BaseUriProperty, value); }
        }

        public Uri UriSource
        {
            get { return (Uri)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        public Stream StreamSource
        {
            get { return (Stream)GetValue(StreamSourceProperty); }
            set { SetValue(StreamSourceProperty, value); }
        }

        public BitmapCreateOptions CreateOptions
        {
            get { return (BitmapCreateOptions)GetValue(CreateOptionsProperty); }
            set { SetValue(CreateOptionsProperty, value); }
        }

        public int DecodePixelWidth
        {
            get { return (int)GetValue(DecodePixelWidthProperty); }
            set { SetValue(DecodePixelWidthProperty, value); }
        }

        public int DecodePixelHeight
        {
            get { return (int)GetValue(DecodePixelHeightProperty); }
            set { SetValue(DecodePixelHeightProperty, value); }
        }

        /// <summary>
        /// Each call builds a new request from the current property values. Calling it only reads,
        /// so it also works on a frozen instance.
        /// </summary>
        public AsyncBitmapRequest GetAsyncBitmapRequest()
        {
            return new AsyncBitmapRequest
            {
                BaseUri = BaseUri,
                UriSource = UriSource,
                StreamSource = StreamSource,
                CreateOptions = CreateOptions,
                DecodePixelWidth = DecodePixelWidth,
                DecodePixelHeight = DecodePixelHeight
            };
        }

        /// <summary>
        /// Required by Freezable for cloning and freezing. It returns an empty instance, and the
        /// Freezable machinery then copies the dependency property values into it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AsyncBitmapSource();
        }
    }
}
