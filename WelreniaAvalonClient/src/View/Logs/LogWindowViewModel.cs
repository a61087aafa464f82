/*
 * Feeds the log window's three grids from the message service's web request and SignalR logs and
 * from the local console log file, each through a CollectionViewSource built on the UI thread.
 * Service events only mark a shared dirty flag that the timer tick clears, and the file reader
 * signals each finished burst through LogReadComplete. Both paths end in UpdateAutoScroll, which
 * needs View set by the window before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using log4net;

namespace Welrenia.Avalon.Client.View.Logs
{
    /// <summary>
    /// Drives the three log grids. Web and socket entries are refreshed at most once per timer
    /// tick, and the local file is tailed on a background task. IMultiView: each LogWindow gets its
    /// own model, so a reopened window turns request logging on again after the closed one's
    /// Dispose turned it off.
    /// </summary>
    public class LogWindowViewModel : INotifyPropertyChanged, IDisposable, IMultiView
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the source for the most recently started reader; each start replaces it, and a
        /// stop or Dispose cancels it.
        /// </summary>
        private CancellationTokenSource _readingLocalLogCancellationTokenSource;
        private DispatcherTimer _updateLogsTimer;
        /// <summary>
        /// Set by either service log event and cleared by the next timer tick, so many events
        /// between ticks cost only one refresh.
        /// </summary>
        private bool _webRequestHasUpdates = false;
        private bool _isAutoScrolling = true;
        private bool _isReadingLogFile;
        private bool _isTopMost;
        private CollectionViewSource _logViewSource;
        private WebRequestLogItemModel _selectedWebRequest;
        private CollectionViewSource _webRequestLogViewSource;
        private CollectionViewSource _websocketCollectionViewSource;
        /// <summary>
        /// Filled by the background file reader while the UI reads it through LogViewSource, which
        /// is why it is a synchronized collection.
        /// </summary>
        public SynchronizedCollection<LogItemModel> Logs { get; set; } = new SynchronizedCollection<LogItemModel>();

        public bool IsAutoScrolling
        {
            get => _isAutoScrolling;
            set
            {
                if (value == _isAutoScrolling) return;
                _isAutoScrolling = value;
                OnPropertyChanged(nameof(IsAutoScrolling));
                // Turning auto-scroll on scrolls the visible grids to their newest rows at once,
                // rather than waiting for new entries.
                UpdateAutoScroll();
            }
        }

        public bool IsReadingLogFile
        {
            get => _isReadingLogFile;
            set
            {
                if (value == _isReadingLogFile)
                    return;
                _isReadingLogFile = value;
                OnPropertyChanged(nameof(IsReadingLogFile));
                // The task waits a second and then acts on the property's value at that moment,
                // not on the value just set. So turning it on and then off within a second leaves
                // two tasks that both stop reading.
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    if (IsReadingLogFile)
                    {
                        // Starting to tail the file forces auto-scroll back on, so the grid
                        // follows the lines as they load.
                        IsAutoScrolling = true;
                        StartReadingLocalFile();
                        UpdateAutoScroll();
                    }
                    else
                    {
                        StopReadingLocalFile();
                    }
                });
            }
        }

        public bool IsTopMost
        {
            get => _isTopMost;
            set
            {
                if (value == _isTopMost) return;
                _isTopMost = value;
                OnPropertyChanged(nameof(IsTopMost));
            }
        }

        public LoginService LoginService { get; }

        public CollectionViewSource LogViewSource
        {
            get => _logViewSource;
            set
            {
                if (Equals(value, _logViewSource)) return;
                _logViewSource = value;
                OnPropertyChanged(nameof(LogViewSource));
            }
        }

        public WebRequestLogItemModel SelectedWebRequest
        {
            get => _selectedWebRequest;
            set
            {
                if (Equals(value, _selectedWebRequest)) return;
                _selectedWebRequest = value;
                OnPropertyChanged(nameof(SelectedWebRequest));
            }
        }

        /// <summary>
        /// Assigned by the window's constructor; UpdateAutoScroll reads its grids without a null
        /// check.
        /// </summary>
        public LogWindow View { get; set; }

        public CollectionViewSource WebRequestLogViewSource
        {
            get => _webRequestLogViewSource;
            set
            {
                if (Equals(value, _webRequestLogViewSource)) return;
                _webRequestLogViewSource = value;
                OnPropertyChanged(nameof(WebRequestLogViewSource));
            }
        }

        public CollectionViewSource WebsocketCollectionViewSource
        {
            get => _websocketCollectionViewSource;
            set
            {
                if (Equals(value, _websocketCollectionViewSource)) return;
                _websocketCollectionViewSource = value;
                OnPropertyChanged(nameof(WebsocketCollectionViewSource));
            }
        }

        public LogWindowViewModel(LoginService loginService)
        {
            LoginService = loginService;

            LoginService.MessageService.WebRequestLogAdded += MessageServiceOnWebRequestLogAdded;
            LoginService.MessageService.SignalRLogAdded += MessageServiceOnSignalRLogAdded;

            // This DispatcherTimer constructor also starts the timer, which ticks every second at
            // background priority on the dispatcher of the thread that builds the model.
            _updateLogsTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, UpdateCallback,
                Dispatcher.CurrentDispatcher);

            // The view sources are created synchronously on the application's UI dispatcher,
            // because the grids bind to them from that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LogViewSource = new CollectionViewSource { Source = Logs };
                LogViewSource.Filter += LogViewSourceOnFilter;

                WebRequestLogViewSource = new CollectionViewSource { Source = LoginService.MessageService.WebRequests };
                // Sorting ascending by Timestamp puts the newest request last, which is the row
                // UpdateAutoScroll scrolls to.
                WebRequestLogViewSource.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Ascending));
                WebRequestLogViewSource.Filter += WebRequestLogViewSourceOnFilter;

                WebsocketCollectionViewSource = new CollectionViewSource { Source = LoginService.MessageService.SignalRLogItems };
                WebsocketCollectionViewSource.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Ascending));
                WebsocketCollectionViewSource.Filter += WebsocketCollectionViewSourceOnFilter;

                // Server API logging stays on for as long as this model lives, and Dispose turns
                // it off.
                LoginService.MessageService.IsServerApiLoggingEnabled = true;
            });

            LogReadComplete += OnLogReadComplete;
        }

        public void Dispose()
        {
            // Cancels the reader, stops the timer and unsubscribes before switching logging off,
            // and swallows any exception. Setting IsReadingLogFile last, when it was on, schedules
            // a delayed stop that clears Logs.
            try
            {
                _readingLocalLogCancellationTokenSource?.Cancel();
                _updateLogsTimer.Stop();
                LoginService.MessageService.WebRequestLogAdded -= MessageServiceOnWebRequestLogAdded;
                LoginService.MessageService.SignalRLogAdded -= MessageServiceOnSignalRLogAdded;

                LoginService.MessageService.IsServerApiLoggingEnabled = false;
                LoginService.MessageService.IsSignalRLoggingEnabled = false;
                IsReadingLogFile = false;
            }
            catch (Exception ex)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void StopReadingLocalFile()
        {
            // Lines are cleared before the running reader is cancelled, and the reader only
            // notices the cancellation at its next loop check.
            Logs.Clear();
            _readingLocalLogCancellationTokenSource?.Cancel();
        }

        private void StartReadingLocalFile()
        {
            try
            {
                // A reader left from an earlier start is cancelled and its lines cleared, so only
                // one reader tails the file.
                StopReadingLocalFile();
                // The lambda captures this local, so the task keeps its own token even after a
                // later start replaces the field.
                var cancellationTokenSource = _readingLocalLogCancellationTokenSource = new CancellationTokenSource();

                // The token only stops the task from starting if it is already cancelled. After
                // that, the loop itself polls its own token for cancellation.
                Task.Factory.StartNew(() => ReadLocalFile(cancellationTokenSource.Token), cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Raised on the reader's background thread once a burst of new lines has been added and
        /// the end of the file is reached.
        /// </summary>
        public event Action LogReadComplete;

        private async Task ReadLocalFile(CancellationToken cancellationToken)
        {
            await Task.Run(async () =>
            {
                // FileShare.ReadWrite lets the file be opened while the logger still writes to it.
                // Reading starts at the file's beginning, so the whole existing log loads before
                // tailing begins.
                FileStream fs = new FileStream(Path.Combine(@"C:\ProgramData\Welrenia\Avalon-Client\logs\", "console.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                using (StreamReader sr = new StreamReader(fs))
                {
                    string line = "";
                    bool wroteline = false;

                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // ReadLine returns null at the current end of the file, and lines appended
                        // later are picked up by the next call after the one-second wait.
                        line = sr.ReadLine();
                        if (line != null)
                        {
                            Logs.Add((new LogItemModel { Message = line }));
                            wroteline = true;
                        }
                        else
                        {
                            // Fires once per burst: three new lines give three adds and then one
                            // notification, and further empty polls stay silent until another line
                            // arrives.
                            if (wroteline)
                            {
                                wroteline = false;
                                LogReadComplete?.Invoke();
                            }
                            await Task.Delay(1000);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher and, only while auto-scroll is on, scrolls each
        /// visible grid to the last item of its sorted, filtered view; hidden grids are left where
        /// they are.
        /// </summary>
        private void UpdateAutoScroll()
        {
            if (IsAutoScrolling)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (View.LocalLogDataGrid.IsVisible)
                    {
                        // LastOrDefault walks the view to its end; an empty view gives null and
                        // the grid is not scrolled.
                        var LastOrDefault = LogViewSource.View.OfType<object>().LastOrDefault();
                        if (LastOrDefault != null)
                            View.LocalLogDataGrid.ScrollIntoView(LastOrDefault);
                    }

                    if (View.WebRequestLogDataGrid.IsVisible)
                    {
                        var LastOrDefault = WebRequestLogViewSource.View.OfType<object>().LastOrDefault();
                        if (LastOrDefault != null) View.WebRequestLogDataGrid.ScrollIntoView(LastOrDefault);
                    }

                    if (View.SignalRLogDataGrid.IsVisible)
                    {
                        var LastOrDefault = WebsocketCollectionViewSource.View.OfType<object>().LastOrDefault();
                        if (LastOrDefault != null) View.SignalRLogDataGrid.ScrollIntoView(LastOrDefault);
                    }
                });
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the value changed, and raises PropertyChanged only when it did.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Shares the web request flag, so a SignalR entry also makes the next tick refresh both
        /// service views.
        /// </summary>
        private void MessageServiceOnSignalRLogAdded()
        {
            _webRequestHasUpdates = true;
        }

        private void OnLogReadComplete()
        {
            // Called on the reader thread; any failure while refreshing or scrolling is swallowed
            // here rather than reaching the reader loop.
            try
            {
                if (LogViewSource != null)
                {
                    ControlUtil.RefreshView(LogViewSource, nameof(OnLogReadComplete));
                }

                // Scrolling follows the local file only while it is being tailed.
                if (IsReadingLogFile)
                {
                    UpdateAutoScroll();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Accepts every entry, as do the other two view filters.
        /// </summary>
        private void WebsocketCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
        }

        private void WebRequestLogViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
        }

        /// <summary>
        /// On each tick, refreshes both service views and scrolls once if any service log event
        /// arrived since the last tick. For example, fifty requests within one second give a single
        /// refresh.
        /// </summary>
        private void UpdateCallback(object sender, EventArgs e)
        {
            if (_webRequestHasUpdates)
            {
                _webRequestHasUpdates = false;
                ControlUtil.RefreshView(WebRequestLogViewSource, nameof(UpdateCallback));
                ControlUtil.RefreshView(WebsocketCollectionViewSource, nameof(UpdateCallback));
                UpdateAutoScroll();
            }
        }

        private void MessageServiceOnWebRequestLogAdded()
        {
            _webRequestHasUpdates = true;
        }

        private void LogViewSourceOnFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
        }
    }
}
