/*
 * Loads WPF bitmaps away from the UI thread and shows them in an Image control. AsyncImage takes
 * an AsyncBitmapSource through its own Source property. It gets an AsyncBitmapRequest from that
 * source and passes it to the shared AsyncBitmapLoader, which runs the work on one dedicated
 * background thread through SyncTaskScheduler. If the combined URI is absolute http or https,
 * HttpClient fetches the image into memory; otherwise BitmapImage decodes straight from the URI or
 * stream. Results come back as an AsyncBitmapResult posted through the dispatcher of the thread
 * that called LoadAsync, and AsyncImage keeps a result only if it belongs to its current request.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Threading;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class AsyncBitmapLoader
    {
        /// <summary>
        /// AsyncImage reads this instance into a static field, so every AsyncImage shares one
        /// loader and therefore one worker thread.
        /// </summary>
        public static AsyncBitmapLoader Default { get; private set; }
        static AsyncBitmapLoader()
        {
            Default = new AsyncBitmapLoader();
        }

        /// <summary>
        /// Constructing the scheduler starts its background thread, so each loader instance owns a
        /// thread from construction onward.
        /// </summary>
        private TaskScheduler _taskScheduler = new SyncTaskScheduler();


        /// <summary>
        /// Validates its arguments, freezes the request and picks a callback dispatcher, then
        /// routes the request to the HTTP path or the local path. The callback is always posted
        /// through the dispatcher and never runs on the worker thread.
        /// </summary>
        public void LoadAsync(AsyncBitmapRequest request,
            Action<AsyncBitmapResult> callback,
            CancellationToken cancellationToken,
            Dispatcher callbackDispatcher = null)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Locking happens before any work is queued, so the worker reads stable values; any
            // later setter call on this request throws InvalidOperationException.
            request.Lock();
            // With no dispatcher given, callbacks return to the calling thread's dispatcher
            // (Dispatcher.CurrentDispatcher creates one if the thread has none). For AsyncImage
            // that thread is the UI thread.
            callbackDispatcher = callbackDispatcher ?? Dispatcher.CurrentDispatcher;

            // A request without UriSource can only be decoded from StreamSource, so it goes to the
            // local path.
            if (request.UriSource == null)
            {
                LoadLocalAsync(request, callback, cancellationToken, callbackDispatcher);
                return;
            }

            // A relative UriSource resolves against BaseUri when one is set. For example, an https
            // base plus "img/a.png" gives an absolute https URI, while "img/a.png" with no base
            // stays relative.
            var imagefullpath = request.BaseUri != null ? new Uri(request.BaseUri, request.UriSource) : request.UriSource;

            // The && short-circuit matters: Scheme throws on a relative Uri, so it is read only
            // for absolute ones. File, pack and relative URIs fall through to the local path.
            if (imagefullpath.IsAbsoluteUri && (imagefullpath.Scheme == Uri.UriSchemeHttp || imagefullpath.Scheme == Uri.UriSchemeHttps))
            {
                DownloadAsync(request, callback, cancellationToken, callbackDispatcher);
                return;
            }

            LoadLocalAsync(request, callback, cancellationToken, callbackDispatcher);
        }

        private void LoadLocalAsync(AsyncBitmapRequest request,
            Action<AsyncBitmapResult> callback,
            CancellationToken cancellationToken,
            Dispatcher callbackDispatcher)
        {
            // The request, callback, token and dispatcher travel as the task state tuple. The task
            // is scheduled with CancellationToken.None, so it always runs, and cancellation is
            // reported through the callback instead of as a canceled task.
            Task.Factory.StartNew(obj =>
            {
                var taskState = obj as Tuple<AsyncBitmapRequest, Action<AsyncBitmapResult>, CancellationToken, Dispatcher>;
                var cancellationToken2 = taskState.Item3;
                var request2 = taskState.Item1;
                var callback2 = taskState.Item2;
                var callbackDispatcher2 = taskState.Item4;

                // Checking before decoding skips the work when cancellation was requested while
                // the task waited in the queue.
                if (cancellationToken2.IsCancellationRequested)
                {
                    RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                    return;
                }

                Exception ex = null;
                BitmapImage bitmap = null;

                try
                {
                    // A decode failure is held in ex rather than thrown, so it can be reported as
                    // an error result after the next cancellation check.
                    bitmap = CreateBitmap(request2);
                }
                catch (Exception e)
                {
                    ex = e;
                }

                // Cancellation is checked after decoding and takes precedence over both error and
                // success, so a canceled caller never gets a bitmap.
                if (cancellationToken2.IsCancellationRequested)
                {
                    RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                    return;
                }

                if (ex != null)
                {
                    RaiseErrorCallback(request2, ex, callback2, callbackDispatcher2);
                    return;
                }

                RaiseSuccessCallback(request2, bitmap, callback2, callbackDispatcher2);

            }, Tuple.Create(request, callback, cancellationToken, callbackDispatcher), CancellationToken.None, TaskCreationOptions.None, _taskScheduler);
        }

        private void DownloadAsync(AsyncBitmapRequest request,
            Action<AsyncBitmapResult> callback,
            CancellationToken cancellationToken,
            Dispatcher callbackDispatcher)
        {
            // The async lambda makes StartNew return a Task<Task>, and the outer task ends at the
            // first await. Because no ConfigureAwait is used and the worker thread has no
            // SynchronizationContext, later continuations resume through TaskScheduler.Current,
            // which is this scheduler.
            Task.Factory.StartNew<Task>(async obj =>
                {
                    var taskState = obj as Tuple<AsyncBitmapRequest, Action<AsyncBitmapResult>, CancellationToken, Dispatcher>;

                    var cancellationToken2 = taskState.Item3;
                    var request2 = taskState.Item1;
                    var callback2 = taskState.Item2;
                    var callbackDispatcher2 = taskState.Item4;

                    // The request is locked, so recomputing the URI here gives the same value that
                    // LoadAsync used for routing.
                    var imagefullpath = request2.BaseUri != null ? new Uri(request2.BaseUri, request2.UriSource) : request2.UriSource;

                    if (cancellationToken2.IsCancellationRequested)
                    {
                        RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                        return;
                    }

                    MemoryStream sourceStream = null;
                    BitmapImage bitmap = null;
                    Exception ex = null;

                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // ResponseContentRead makes GetAsync finish only after the whole body
                            // is buffered. Cancelling the token aborts the request with an
                            // exception, which the catch records and the check after it turns into
                            // a cancel result.
                            using (var httpResponse = await client.GetAsync(imagefullpath, HttpCompletionOption.ResponseContentRead, cancellationToken2))
                            {
                                if (cancellationToken2.IsCancellationRequested)
                                {
                                    RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                                    return;
                                }

                                // A non-success HTTP status throws here, so it becomes an error
                                // result whose Description is the exception message.
                                httpResponse.EnsureSuccessStatusCode();

                                sourceStream = new MemoryStream();
                                await httpResponse.Content.CopyToAsync(sourceStream);
                                // CopyToAsync leaves the position at the end, so it is rewound for
                                // BitmapImage to read from the first byte.
                                sourceStream.Seek(0, SeekOrigin.Begin);
                            }
                        }

                        // Until CreateBitmap takes the stream, this method owns it and must close
                        // it on every early exit.
                        if (cancellationToken2.IsCancellationRequested)
                        {
                            sourceStream.Close();
                            RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                            return;
                        }

                        // The stream is handed over here; CreateBitmap disposes it after a
                        // successful decode.
                        bitmap = CreateBitmap(request2, sourceStream);
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        // sourceStream stays null if the failure happened before the response body
                        // was copied, so it is closed only when it was created.
                        if (sourceStream != null)
                        {
                            sourceStream.Close();
                        }
                    }

                    // An exception caused by cancellation is reported as a cancel result, not an
                    // error, because this check comes before the error check.
                    if (cancellationToken2.IsCancellationRequested)
                    {
                        RaiseCancelCallback(request2, callback2, callbackDispatcher2);
                        return;
                    }
                    if (ex != null)
                    {
                        RaiseErrorCallback(request2, ex, callback2, callbackDispatcher2);
                    }
                    else
                    {
                        RaiseSuccessCallback(request2, bitmap, callback2, callbackDispatcher2);
                    }
                    
                }, Tuple.Create(request, callback, cancellationToken, callbackDispatcher), 
                CancellationToken.None,
                TaskCreationOptions.None,
                _taskScheduler);
        }

        /// <summary>
        /// With CacheOption OnLoad, EndInit reads and decodes the whole stream at once, so the
        /// stream can be disposed straight afterward. Freeze makes the bitmap usable from the
        /// dispatcher thread that receives the callback.
        /// </summary>
        private BitmapImage CreateBitmap(AsyncBitmapRequest request, Stream sourceStream)
        {
            var bitmap = new BitmapImage();

            bitmap.BeginInit();
            bitmap.StreamSource = sourceStream;
            // A value of 0 leaves that dimension at its natural size; setting only one dimension
            // keeps the aspect ratio when scaling.
            bitmap.DecodePixelWidth = request.DecodePixelWidth;
            bitmap.DecodePixelHeight = request.DecodePixelHeight;
            bitmap.CreateOptions = request.CreateOptions;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            // If the bitmap is still downloading, it is returned as null and not frozen; the
            // caller then reports success with a null Bitmap.
            if (bitmap.IsDownloading)
            {
                return null;
            }
            bitmap.Freeze();
            sourceStream.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Local variant: BitmapImage resolves the URI against BaseUri itself, or reads the
        /// request's StreamSource, with the same decode settings and OnLoad caching as the stream
        /// variant.
        /// </summary>
        private BitmapImage CreateBitmap(AsyncBitmapRequest request)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.BaseUri = request.BaseUri;
            bitmap.UriSource = request.UriSource;
            bitmap.StreamSource = request.StreamSource;
            bitmap.DecodePixelWidth = request.DecodePixelWidth;
            bitmap.DecodePixelHeight = request.DecodePixelHeight;
            bitmap.CreateOptions = request.CreateOptions;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;

            bitmap.EndInit();
            if (bitmap.IsDownloading)
            {
                return null;
            }
            bitmap.Freeze();
            // The request's stream is disposed only after a successful decode and freeze; if
            // EndInit throws, the stream stays open for the caller.
            if (request.StreamSource != null)
            {
                request.StreamSource.Dispose();
            }

            return bitmap;
        }


        private void RaiseSuccessCallback(AsyncBitmapRequest request, BitmapImage bitmap, Action<AsyncBitmapResult> callback, Dispatcher dispatcher)
        {
            var result = CreateSuccessResult(request, bitmap);
            RaiseCallback(result, callback, dispatcher);
        }

        private void RaiseErrorCallback(AsyncBitmapRequest request, Exception ex, Action<AsyncBitmapResult> callback, Dispatcher dispatcher)
        {
            var result = CreateErrorResult(request, ex);
            RaiseCallback(result, callback, dispatcher);
        }

        private void RaiseCancelCallback(AsyncBitmapRequest request, Action<AsyncBitmapResult> callback, Dispatcher dispatcher)
        {
            var result = CreateCancelResult(request);
            RaiseCallback(result, callback, dispatcher);
        }

        /// <summary>
        /// BeginInvoke queues the callback and returns at once, so the worker thread never waits
        /// for UI code.
        /// </summary>
        private void RaiseCallback(AsyncBitmapResult result, Action<AsyncBitmapResult> callback, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(new Action(() => callback(result)));
        }

        private AsyncBitmapResult CreateSuccessResult(AsyncBitmapRequest request, BitmapImage bitmap)
        {
            return new AsyncBitmapResult()
            {
                Request = request,
                Status = AsyncBitmapStatuses.Success,
                Bitmap = bitmap
            };
        }

        private AsyncBitmapResult CreateCancelResult(AsyncBitmapRequest request)
        {
            return new AsyncBitmapResult()
            {
                Request = request,
                Status = AsyncBitmapStatuses.Cancel,
                Description = "Canceled"
            };
        }

        /// <summary>
        /// When no description is given, the exception message fills it, so an error result usually
        /// carries readable text.
        /// </summary>
        private AsyncBitmapResult CreateErrorResult(AsyncBitmapRequest request, Exception ex, string description = null)
        {
            if (string.IsNullOrEmpty(description) && ex != null)
            {
                description = ex.Message;
            }
            return new AsyncBitmapResult()
            {
                Request = request,
                Status = AsyncBitmapStatuses.Error,
                Description = description,
                Exception = ex
            };
        }

        private void PrintLog(string message)
        {
            UtilityHelper.PrintLog(message, null, false);
        }



        /// <summary>
        /// Runs queued tasks one at a time, in the order they were queued, on a single background
        /// thread. IsBackground keeps that thread from holding the process open at exit.
        /// </summary>
        class SyncTaskScheduler : TaskScheduler
        {
            private Thread _thread;
            /// <summary>
            /// Signalled whenever _tasks may hold work; the worker thread blocks on it while the
            /// list is empty.
            /// </summary>
            private ManualResetEventSlim _threadResetEvent = new ManualResetEventSlim(false);
            /// <summary>
            /// The list is guarded by locking on itself, both when adding and removing tasks and
            /// when waking or resetting the worker.
            /// </summary>
            private List<Task> _tasks = new List<Task>();

            public SyncTaskScheduler()
            {
                _thread = new Thread(ThreadProc);
                _thread.IsBackground = true;
                _thread.Start();
            }

            /// <summary>
            /// Reports a concurrency level of 1, matching the single worker thread.
            /// </summary>
            public override int MaximumConcurrencyLevel
            {
                get
                {
                    return 1;
                }
            }

            /// <summary>
            /// Uses a non-blocking TryEnter: it returns the live list when the lock is free and
            /// throws NotSupportedException when another thread holds it.
            /// </summary>
            protected override IEnumerable<Task> GetScheduledTasks()
            {
                bool lockTaken = false;
                try
                {
                    Monitor.TryEnter(_tasks, ref lockTaken);
                    if (lockTaken)
                    {
                        return _tasks;
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_tasks);
                    }
                }
            }

            protected override void QueueTask(Task task)
            {
                if (task == null)
                {
                    throw new ArgumentNullException("task");
                }
                lock (_tasks)
                {
                    _tasks.Add(task);
                    // Setting the event inside the same lock that the worker holds when it resets
                    // it means a task added just as the list empties cannot miss its wake-up.
                    _threadResetEvent.Set();
                }
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                // Inline execution is allowed only when the current thread's ExecutionContext
                // equals the worker's by Object.Equals; otherwise the task waits for the worker.
                if (!Object.Equals(Thread.CurrentThread.ExecutionContext, _thread.ExecutionContext))
                {
                    return false;
                }
                if (taskWasPreviouslyQueued)
                {
                    // A task that was already queued must first be taken off the list, or the
                    // worker thread would run it a second time.
                    return TryDequeue(task) && TryExecuteTask(task);
                }
                else
                {
                    return TryExecuteTask(task);
                }
            }

            protected override bool TryDequeue(Task task)
            {
                lock(_tasks)
                {
                    return _tasks.Remove(task);
                }
            }

            /// <summary>
            /// Example: queue tasks A and B. The worker wakes, runs A, loops and runs B, then finds
            /// the list empty, resets the event and blocks until the next QueueTask.
            /// </summary>
            private void ThreadProc(object obj)
            {
                while (true)
                {
                    Task nextTask = null;
                    _threadResetEvent.Wait();
                    lock(_tasks)
                    {
                        if (_tasks.Count > 0)
                        {
                            nextTask = _tasks[0];
                            _tasks.RemoveAt(0);
                        }
                        else
                        {
                            // The event is reset under the lock, so no task can be added between
                            // the empty check and the reset.
                            _threadResetEvent.Reset();
                            continue;
                        }
                    }
                    if (nextTask != null)
                    {
                        try
                        {
                            // Exceptions from the task body are stored in the task itself. The
                            // catch handles anything TryExecuteTask throws on its own and keeps
                            // the loop alive.
                            TryExecuteTask(nextTask);
                        }
                        catch(Exception e)
                        {
                            DebugPrint(string.Format("SyncTaskScheduler occur an error during execute task: {0}", e));
                        }
                    }
                }
            }

            private void DebugPrint(string message)
            {
            }
        }
    }
    
    /// <summary>
    /// Describes one image to load. It stays mutable until Lock is called; after that every setter
    /// throws, so the loader's worker thread sees fixed values.
    /// </summary>
    public class AsyncBitmapRequest
    {
        private bool _locked;
        private Uri _baseUri;
        private Uri _uriSource;
        private Stream _streamSource;
        private BitmapCreateOptions _createOption;
        private int _decodePixelHeight;
        private int _decodePixelWidth;


        public Uri BaseUri
        {
            get { return _baseUri; }
            set
            {
                VerifyCanModify();
                _baseUri = value;
            }
        }

        public Uri UriSource
        {
            get { return _uriSource; }
            set
            {
                VerifyCanModify();
                _uriSource = value;
            }
        }

        public Stream StreamSource
        {
            get { return _streamSource; }
            set
            {
                VerifyCanModify();
                _streamSource = value;
            }
        }

        public BitmapCreateOptions CreateOptions
        {
            get { return _createOption; }
            set
            {
                VerifyCanModify();
                _createOption = value;
            }
        }

        public int DecodePixelHeight
        {
            get { return _decodePixelHeight; }
            set
            {
                VerifyCanModify();
                _decodePixelHeight = value;
            }
        }

        public int DecodePixelWidth
        {
            get { return _decodePixelWidth; }
            set
            {
                VerifyCanModify();
                _decodePixelWidth = value;
            }
        }

        /// <summary>
        /// Locking cannot be undone, so a request that has been passed to LoadAsync cannot be
        /// edited and reused.
        /// </summary>
        public void Lock()
        {
            _locked = true;
        }

        private void VerifyCanModify()
        {
            if (_locked)
            {
                throw new InvalidOperationException("This is object has been locked");
            }
        }
    }
    
    /// <summary>
    /// Outcome of one load. Bitmap is set only on success (and may be null), Exception only on
    /// error, and Description carries either the error message or "Canceled".
    /// </summary>
    public class AsyncBitmapResult
    {
        public AsyncBitmapRequest Request { get; set; }

        public BitmapImage Bitmap { get; set; }

        public AsyncBitmapStatuses Status { get; set; }

        public bool IsSuccessStatus
        {
            get { return Status == AsyncBitmapStatuses.Success; }
        }

        public string Description { get; set; }

        public Exception Exception { get; set; }
    }
    
    /// <summary>
    /// Declares its own Source dependency property, which hides Image.Source. base.Source is what
    /// is actually drawn, and it receives either the passed-through value or the loaded bitmap.
    /// </summary>
    public class AsyncImage : System.Windows.Controls.Image
    {
        private AsyncBitmapRequest _bitmapRequest;
        private CancellationTokenSource _loadCancellationSource;

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
            typeof(System.Windows.Media.ImageSource),
            typeof(AsyncImage),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SourcePropertyChanged)));


        public System.Windows.Media.ImageSource Source
        {
            get
            {
                return GetValue(SourceProperty) as System.Windows.Media.ImageSource;
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        private static void SourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((AsyncImage)obj).OnSourcePropertyChanged(e.OldValue as System.Windows.Media.ImageSource, e.NewValue as System.Windows.Media.ImageSource);
        }

        /// <summary>
        /// Any pending load is cancelled first, so a result for the old source cannot overwrite the
        /// new one. Plain image sources are shown at once; an AsyncBitmapSource clears the display
        /// and loads now if the control is loaded, otherwise the Loaded handler starts the load
        /// later.
        /// </summary>
        protected virtual void OnSourcePropertyChanged(System.Windows.Media.ImageSource oldValue, System.Windows.Media.ImageSource newValue)
        {
            CancelAsyncLoad();

            var asyncBitmapSource = newValue as AsyncBitmapSource;
            if (asyncBitmapSource == null)
            {
                base.Source = newValue;
                return;
            }

            base.Source = null;
            if (IsLoaded)
            {
                AsyncLoad(asyncBitmapSource);
            }
        }

        /// <summary>
        /// The key is protected, so only this class and its subclasses can set IsLoading, while
        /// bindings can still read it.
        /// </summary>
        protected static readonly DependencyPropertyKey IsLoadingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsLoading",
                typeof (bool),
                typeof (AsyncImage),
                new FrameworkPropertyMetadata(false));


        public static readonly DependencyProperty IsLoadingProperty = IsLoadingPropertyKey.DependencyProperty;

        private static readonly AsyncBitmapLoader _bitmapLoader = AsyncBitmapLoader.Default;

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            protected set { SetValue(IsLoadingPropertyKey, value); }
        }


        public AsyncImage()
        {
            Loaded += AsyncImage_Loaded;
            Unloaded += AsyncImage_Unloaded;
        }

        private void AsyncImage_Loaded(object sender, RoutedEventArgs e)
        {
            // The two are equal when a plain source was passed straight through, or when both are
            // null, so there is nothing to load.
            if (object.Equals(base.Source, Source))
            {
                return;
            }
            var asyncBitmapSource = Source as AsyncBitmapSource;
            // Loads only when nothing is shown and no request is pending. After a successful load,
            // base.Source holds the bitmap, so reloading the control does not fetch again. After a
            // failure or an Unloaded cancel, base.Source is still null and _bitmapRequest is
            // cleared, so the next Loaded retries.
            if (asyncBitmapSource != null && base.Source == null && _bitmapRequest == null)
            {
                AsyncLoad(asyncBitmapSource);
            }
        }

        private void AsyncImage_Unloaded(object sender, RoutedEventArgs e)
        {
            CancelAsyncLoad();
        }

        /// <summary>
        /// Does nothing unless a load is pending and not yet cancelled. Clearing _bitmapRequest is
        /// what makes OnLoadCompleted discard the cancel result that follows.
        /// </summary>
        private void CancelAsyncLoad()
        {
            if (_loadCancellationSource != null && !_loadCancellationSource.IsCancellationRequested)
            {
                try
                {
                    _loadCancellationSource.Cancel();
                }
                catch (Exception e)
                {
                    PrintLog(string.Format("[GameStore] GameStoreImage cancel download image failed: {0}", e));
                }
                _bitmapRequest = null;
                _loadCancellationSource = null;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread, so LoadAsync's default dispatcher sends the result back to that
        /// thread.
        /// </summary>
        private void AsyncLoad(AsyncBitmapSource originalSource)
        {
            var request = originalSource.GetAsyncBitmapRequest();

            _bitmapRequest = request;
            _loadCancellationSource = new CancellationTokenSource();
            IsLoading = true;

            _bitmapLoader.LoadAsync(request, OnLoadCompleted, _loadCancellationSource.Token);
        }

        private void OnLoadCompleted(AsyncBitmapResult result)
        {
            // AsyncBitmapRequest does not override Equals, so this is a reference check. Results
            // for a replaced or cancelled request no longer match and are dropped without touching
            // the control state.
            if (!object.Equals(_bitmapRequest, result.Request))
            {
                return;
            }
            // On success, Bitmap is shown even if it is null. Cancel results fall through and only
            // reset the loading state below.
            if (result.IsSuccessStatus)
            {
                base.Source = result.Bitmap;
            }
            else if (result.Status == AsyncBitmapStatuses.Error)
            {
                PrintLog(string.Format("AsyncImage load image failed: {0}", result.Description));
            }

            // The request is finished, so the state is cleared; this lets a later Loaded or Source
            // change start a fresh load.
            _bitmapRequest = null;
            _loadCancellationSource = null;
            IsLoading = false;
        }

        private void PrintLog(string message)
        {
            UtilityHelper.PrintLog(message, null, true);
        }
    }
}
