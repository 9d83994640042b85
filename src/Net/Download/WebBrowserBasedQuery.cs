using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
namespace System.Net.Download
{
    /// <summary>Represents a WebBrowser-based input-output query.</summary>
    /// <remarks><para>Scrolling-down is typically used for pages with infinite scrolling.</para>
    /// <para>This class is based on UI model to minimize risk of being banned for frequent queries.</para></remarks>
    public abstract class WebBrowserBasedQuery : IQuery
    {
        /// <summary>Base class for a WebBrowser-based input-output query.</summary>
        /// <param name="browser">WebBrowser to use.</param>
        /// <param name="pageLoadWait">Wait duration between consective page status update (ms).</param>
        /// <param name="timeout">Timeout duration for current query (ms).</param>
        /// <param name="maxRetry">Total number of rounds allowed for retrying for failed queries.</param>
        /// <exception cref="ArgumentException">Argument <paramref name="browser"/> is null.</exception>
        /// <seealso cref="WebBrowser"/>
        public WebBrowserBasedQuery(WebBrowser browser, int pageLoadWait = 2000, int timeout = 60000, int maxRetry = 5)
        {
            // Checked before anything touches the browser, so a null argument fails here rather
            // than inside the event wiring below.
            if (browser == null)
                throw new ArgumentException();

            _failList = new List<string>();
            _browser = browser;
            // Stops script error dialogs from appearing, which would otherwise stall an unattended
            // run of queries.
            _browser.ScriptErrorsSuppressed = true;
            // Status changes only start the page-load poll; from then on all decisions about
            // scrolling, completion and timeout are made in the timer tick.
            _browser.StatusTextChanged += (o, e) =>
            {
                // While cleaning, the blank page's status change resumes the list. NextQuery sees
                // _isCleaning still true, so it skips another clean-up and clears the flag.
                if (this._isCleaning)
                {
                    System.Threading.Thread.Sleep(50);
                    this.NextQuery();
                    return;
                }
                if (_messageGenerated != null) _messageGenerated(QueryMessages.BrowserStatusUpdate, new object[] { _browser.ReadyState, _browser.StatusText });

                if (_browser.ReadyState == WebBrowserReadyState.Interactive || _browser.ReadyState == WebBrowserReadyState.Complete)
                {
                    // must wait until there's at least something under body
                    if (_browser.Document != null && _browser.Document.Body != null
                        && _browser.Document.Url.AbsoluteUri != _blankUrl && _firstOpen)
                    {
                        // The status text changes many times during one load. _firstOpen (set by
                        // BeginQuery) makes sure the poll is started only once per query.
                        _firstOpen = false;
                        if (this.Scrolling)
                        {
                            browser.Document.Body.ScrollIntoView(false);
                            // Scroll trips restart with full counters for every new page.
                            _currStep = ScrollSteps; _currTrip = ScrollTrips;
                        }
                        if (_messageGenerated != null) _messageGenerated(QueryMessages.InteractiveTimerStart, null);
                        _pgLoadTimer.Start();
                    }
                }
            };
            _inQuery = false;
            _isCleaning = false;
            EnableCleanUp = false;
            EnableTimeOut = true;
            PageLoadWait = pageLoadWait;
            // Stored in seconds, e.g. 60000 ms becomes 60.0, for comparison with TotalSeconds in
            // the tick.
            TimeOut = timeout / 1000.0;
            _queryLock = new object();

            // page load checker
            _pgLoadTimer = new Timer();
            // PageLoadWait has already been clamped to at least 500 ms by its setter.
            _pgLoadTimer.Interval = PageLoadWait;
            _pgLoadTimer.Tick += (o, e) =>
            {
                // Every tick stops the timer first, and each branch restarts it explicitly, so
                // ticks never overlap. A path that finishes or times out leaves the timer stopped.
                _pgLoadTimer.Stop();
                if (EnableTimeOut)
                {
                    // This is a second timeout check that does not depend on _timeoutTimer. It
                    // measures wall time from the _prevTime recorded in BeginQuery.
                    if ((DateTime.Now - _prevTime).TotalSeconds > TimeOut)
                    {
                        _timeout();
                        return;
                    }
                }
                
                // Keep polling until a body exists; every step below dereferences it.
                if (_browser.Document == null || _browser.Document.Body == null)
                {
                    if (_messageGenerated != null) _messageGenerated(QueryMessages.PageStillLoading, null);
                    _pgLoadTimer.Start();
                    return;
                }

                // _prevHeight is -1 only right after BeginQuery. The first usable tick scrolls to
                // the bottom once and moves it to 0, which marks "no height measured yet".
                if (Scrolling && _prevHeight < 0)
                {
                    if (_messageGenerated != null) _messageGenerated(QueryMessages.Scrolling, -1);
                    browser.Document.Body.ScrollIntoView(false);
                    _prevHeight++; _pgLoadTimer.Start();
                    return;
                }

                int currHeight;
                // Scroll trips run before the height check. Each tick performs one step, then
                // waits PageScrollWait.
                if (Scrolling && _currTrip > 0)
                {
                    if (_currStep > 0)
                    {
                        // Each step is window height / ScrollSteps, truncated. With height 900 and
                        // ScrollSteps 3, a step is 300, and an odd trip visits offsets 600, 300
                        // and 0.
                        currHeight = (int)((double)browser.Document.Window.Size.Height / (double)ScrollSteps);
                        int offset;
                        if (this._currTrip % 2 == 1)
                            offset = currHeight * (this._currStep - 1);
                        else
                            offset = currHeight * (ScrollSteps - _currStep);

                        browser.Document.Window.ScrollTo(0, offset);
                        if (_messageGenerated != null) _messageGenerated(QueryMessages.Scrolling, offset);
                        this._currStep--;
                        // After the last step of a trip, the next trip starts again with
                        // ScrollSteps steps.
                        if (this._currStep == 0)
                        {
                            _currTrip--;
                            this._currStep = ScrollSteps;
                        }
                    }
                    _pgLoadTimer.Interval = this.PageScrollWait;
                    _pgLoadTimer.Start();
                    return;
                }

                // Back to the normal poll interval once the scroll trips are exhausted.
                _pgLoadTimer.Interval = this.PageLoadWait; 

                if (Scrolling)
                {
                    
                    // Keep scrolling to the bottom while the body height changes between checks.
                    // Only a height that is stable for one full interval lets the query complete.
                    // A _prevHeight of 0 means there was no previous measurement, so no update is
                    // reported.
                    if (_prevHeight != _browser.Document.Body.ScrollRectangle.Height)
                    {                    
                        if (_messageGenerated != null)
                        {
                            if (_prevHeight != 0)
                                _messageGenerated(QueryMessages.UpdateDetectedWhenScrolling, new Pair<int>(_prevHeight, _browser.Document.Body.ScrollRectangle.Height));
                            _messageGenerated(QueryMessages.Scrolling, -1);
                        }
                        _prevHeight = _browser.Document.Body.ScrollRectangle.Height;

                        _browser.Document.Body.ScrollIntoView(false);
                        _pgLoadTimer.Start(); return;
                    }
                }

                // The page is still interactive: return to the top and keep polling until the
                // ready state reaches Complete.
                if (_browser.ReadyState == WebBrowserReadyState.Interactive)
                {
                    if (_messageGenerated != null) _messageGenerated(QueryMessages.Scrolling, 0);
                    _browser.Document.Window.ScrollTo(0, 0);
                    _pgLoadTimer.Start();
                   return;
                }

                if (_browser.ReadyState == WebBrowserReadyState.Complete)
                {
                    _complete();
                    return;
                }

                // Any other ready state just keeps polling.
                _pgLoadTimer.Start();
            };

            // This is the hard per-query timeout. BeginQuery overwrites its interval from TimeOut
            // before each start.
            _timeoutTimer = new Timer();
            _timeoutTimer.Tick += (o, e) =>
            {
                _timeout();
            };
            _timeoutTimer.Interval = timeout;

            MaxRetry = maxRetry;
        }
        /// <summary>Occurs when query makes progress to notify its procedure.</summary>
        public event Action<QueryMessages, object> MessageGenerated { add { _messageGenerated += value; } remove { _messageGenerated -= value; } }
        /// <summary>Gets the last used query.</summary>
        public  string CurrentQuery { get { return _currentQuery; } }
        /// <summary>Gets/sets the WebBrowser to use.</summary>
        protected WebBrowser Browser
        {
            get
            {
                return _browser;
            }
            set
            {
                // The browser cannot be swapped while a query is running; the lock serialises this
                // with the query methods.
                lock (_queryLock)
                {
                    if (_inQuery)
                        throw new InvalidOperationException();
                    _browser = value;
                }
            }
        }
        /// <summary>Gets/sets interval (ms) between each page load checking. Shorter interval saves time, but is more likely to fail; vice versa.</summary>
        /// <see cref="PageLoadWait"/>
        public int PageLoadWait
        {
            get { return _pgLoadWait;}
            set
            {
                // Values below 500 ms are raised to 500.
                _pgLoadWait = Math.Max(500, value); // quite aggressive, but don't wait too long
            }
        }
        /// <summary>Gets/sets interval (ms) between each page load checking when page load failed for pre-checker. Shorter interval saves time, but is more likely to fail; vice versa.</summary>
        /// <seealso cref="PageLoadWait"/>
        public int PageLoadWaitWhenRetry
        {
            get { return _retryPgLoadWait; }
            set
            {
                // Values below 1000 ms are raised to 1000.
                _retryPgLoadWait = Math.Max(1000, value); // quite aggressive, but don't wait too long
            }
        }
        /// <summary>Save progress. Overriding allows more queries and process data to be stored.</summary>
        /// <remarks>Must be used after progress finished loading.</remarks>
        protected virtual void SaveProgress(System.IO.Stream stream)
        {
            // The current query index is written together with the list, and the pending failures
            // follow it.
            stream.WriteStringList(_currQueryList, _currQueryIndex);
            stream.WriteStringList(_failList);
        }
        /// <summary>Load progress. Overriding allows more queries and process data to be stored.</summary>
        /// <exception cref="InvalidOperationException">Progress loaded when <see cref="IQuery.InQuery"/> is true.</exception>
        protected virtual void LoadProgress(System.IO.Stream stream)
        {
            if (_inQuery)
                throw new InvalidOperationException();
            lock (_queryLock)
            {
                _currQueryList = stream.ReadStringList();
                // Loaded failures are appended to the failures already held, not swapped in for
                // them.
                _failList.AddRange(stream.ReadStringList());
                // Starts the loaded list straight away. The nested lock in BeginQuery is taken
                // again on the same thread.
                BeginQuery(_currQueryList);
            }
        }
        /// <summary>Gets/sets timeout (sec) for each query.</summary>
        public double TimeOut { get; set; }
        /// <summary>Gets/sets if timeout is treated as failure.</summary>
        /// <seealso cref="ReportFailure"/>
        public bool TimeOutAsFailure { get; set; }
        /// <summary>Gets/sets total number of rounds allowed for retrying.</summary>
        public int MaxRetry
        {
            get { return _maxRetry; }
            set
            {
                // A negative value becomes 0, which turns automatic retry rounds off.
                _maxRetry = Math.Max(0, value);
            }
        }
        /// <summary>Gets/sets whether to scroll-down a page to force loading.</summary>
        public bool Scrolling { get; set; }
        /// <summary>Gets/sets total number of scrolling trips, where a full trip contains total of <see cref="ScrollSteps"/> pageups and pagedowns.</summary>
        public int ScrollTrips { get; set; }
        /// <summary>Gets/sets total of number steps in one scrolling trip.</summary>
        public int ScrollSteps { get; set; }
        /// <summary>Gets/sets wait between scrolling steps to ensure content load.</summary>
        public int PageScrollWait { get; set; }
        
        /// <summary>Handles timeout.</summary>
        private void _timeout()
        {
            // stop query and report failure
            if (_messageGenerated != null) _messageGenerated(QueryMessages.Timeout, _currentQuery);
            // Both timers and the browser are stopped so that no later tick or navigation can act
            // on the abandoned query.
            _pgLoadTimer.Stop();
            _timeoutTimer.Stop();
            _browser.Stop();
            _isTimeOut = true;
            // TimeOutAsFailure decides whether a timed-out page is queued for retry or processed
            // as it stands.
            if (TimeOutAsFailure)
                ReportFailure();
            else
                _complete();
        }

        /// <summary>Handles completion of query.</summary>
        private void _complete()
        {
            // Resets the scroll baseline to "not measured" for the next page.
            _prevHeight = 0;
            _timeoutTimer.Stop();
            // _inQuery is cleared before result processing runs.
            _inQuery = false;
            // post processing
            try
            {
                // An exception thrown by subclass processing turns the query into a failure.
                // Listeners then get CurrentQueryFailed twice: once here with the exception, and
                // once from ReportFailure.
                QueryResultProcess();
            }
            catch (Exception ex)
            {
                // search result fault
                if (_messageGenerated != null) _messageGenerated(QueryMessages.CurrentQueryFailed, ex);
                ReportFailure();
                return;
            }
            // _currFailed is set if the subclass called ReportFailure during processing; in that
            // case success is not announced.
            if (!_currFailed && _messageGenerated != null)
                _messageGenerated(QueryMessages.CurrentQuerySucceeded, _currentQuery);

            // continue query list
            if (_currQueryList != null)
            {
                // An empty list ends the run here, without moving to another query.
                if (_currQueryList.Length == 0)
                {
                    _currQueryList = null;
                    if (_messageGenerated != null) _messageGenerated(QueryMessages.AllDone, null);
                }
                else
                    NextQuery();
            }
        }
        /// <summary>Gets if the current query is timout.</summary>
        public bool IsTimeout { get { return _isTimeOut; } }
        /// <summary>Reports failure of current query and retry/continue.</summary>
        /// <param name="ex">The exception that causes the failure.</param>
        protected void ReportFailure(Exception ex = null)
        {
            // This flag suppresses the success message in _complete for this query.
            _currFailed = true;
            if (_messageGenerated != null) _messageGenerated(QueryMessages.CurrentQueryFailed, new object[] { _currentQuery, ex });
            // _failList is locked because _queryFailList takes a copy and clears it under the same
            // lock.
            lock (_failList) _failList.Add(_currentQuery);
            // Rolls Progress back to the value snapshotted when this query started, discarding
            // partial progress.
            Progress = _currProgress;
            _inQuery = false;
            QueryFailureProcess();
            // Clears the timeout flag so the next query starts without it.
            _isTimeOut = false; // since it's new context
            // Only a running list continues after a failure; a single query stops here.
            if (AutoContinue && _currQueryList != null)
                NextQuery();
        }
        /// <summary>Retry ALL failed queries.</summary>
        public void Retry()
        {
            // Does nothing when no failures are recorded.
            if (_failList.Count > 0)
                _queryFailList();
        }
        /// <summary>Waits after browser finished loading.</summary>
        /// <remarks>Called when the page is not complete and scrolling is off.</remarks>
        protected virtual void Wait()
        {
            _pgLoadTimer.Start();
        }
        /// <summary>Gets number of queries in the current query set, if exists.</summary>
        public int QueryCount
        {
            get
            {
                lock (_queryLock)
                {
                    // A single query with no list counts as 1 while it runs.
                    return _currQueryList == null ? (_inQuery ? 1 : 0) : _currQueryList.Length;
                }
            }
        }
        /// <summary>Gets the index of query currently in process. Returns -1 when no query in progress.</summary>
        public int CurrentQueryIndex
        {
            get
            {
                if (!_inQuery) return -1;
                if (_currQueryList == null) return 0;
                return _currQueryIndex;
            }
        }
        /// <summary>Start an input-output query process.</summary>
        /// <param name="query">Either a URI string encoded query content, or a javascript starts with "@Script". </param>
        /// <remarks>Should be called only if <see cref="IQuery.InQuery"/> is false.</remarks>
        /// <exception cref="InvalidOperationException">The method is called when a call is still in process, that is <see cref="IQuery.InQuery"/> is true.</exception>
        /// <seealso cref="System.Windows.Forms.WebBrowserExtension"/>
        public virtual void BeginQuery(string query)
        {
            if (_inQuery)
                throw new InvalidOperationException();

            // Timers are stopped before state is reset, so a tick left over from the previous
            // query cannot act on the new one.
            _pgLoadTimer.Stop();
            _timeoutTimer.Stop();
            _firstOpen = true;
            _isTimeOut = false;
            // -1 triggers the single initial scroll-to-bottom in the load poll.
            _prevHeight = -1;
            _pgLoadTimer.Interval = PageLoadWait;
            // A blank query resets state but starts neither a navigation nor a timer.
            if (!query.IsNullOrEmptyOrBlank())
            {
                lock (_queryLock)
                {
                    _currFailed = false;
                    //if starting new query, then return Progress to previous goal
                    if ((_currQueryList == null ? 0 : _currQueryIndex) == 0) this.Progress = 0;
                    // This snapshot is what ReportFailure restores Progress to.
                    _currProgress = this.Progress;
                    _currentQuery = query;
                    if (_messageGenerated != null) _messageGenerated(QueryMessages.CurrentQueryStart, query);

                    // "@Script" is 7 characters long, so the rest of the string is run as JScript
                    // on the current document.
                    if (query.StartsWith("@Script"))
                    {
                        // javascript command
                        // must directly invoke PageLoadTimer to catch content changes by the script
                        _browser.Document.ExecuteScript(query.Substring(7), "JScript");
                        _pgLoadTimer.Start();
                    }
                    else if (query.StartsWith("@ClickByClassName"))
                    {
                        // The format is "@ClickByClassName,arg1[,arg2[,arg3[,n]]]". A literal
                        // "null" becomes null, and missing fields become null or 0. Fields cannot
                        // contain commas, because the whole string is split on them.
                        var click_info = query.Split(',');
                        _browser.Document.SimulateClickByClassName(click_info[1],
                            click_info.Length >= 3 ? (click_info[2] == "null" ? null : click_info[2]) : null,
                            click_info.Length >= 4 ? (click_info[3] == "null" ? null : click_info[3]) : null,
                            click_info.Length >= 5 ? click_info[4].ToInt32() : 0
                            );
                        _pgLoadTimer.Start();
                    }
                    else if (query.StartsWith("@ClickByID"))
                    {
                        // Only the field after the first comma is used.
                        var click_info = query.Split(',');
                        _browser.Document.SimulateClickByID(click_info[1]);
                        _pgLoadTimer.Start();
                    }
                    else if (query.StartsWith("@ClickByTag"))
                    {
                        // The format is "@ClickByTag,arg1[,arg2[,n]]". "null" and missing fields
                        // are handled as for the class-name click.
                        var click_info = query.Split(',');
                        _browser.Document.SimulateClickByTagName(click_info[1],
                            click_info.Length >= 3 ? (click_info[2] == "null" ? null : click_info[2]) : null,
                            click_info.Length >= 4 ? click_info[3].ToInt32() : 0
                            );
                        _pgLoadTimer.Start();
                    }
                    else
                    {
                        // navigate to query
                        _browser.Navigate(query);
                        // Only a navigation marks the query as running. Polling for it starts from
                        // StatusTextChanged rather than here.
                        _inQuery = true;
                    }

                    // set timeout
                    if (EnableTimeOut)
                    {
                        _timeoutTimer.Interval = (int)(TimeOut * 1000);
                        // This is the reference time for the wall-clock check in the load poll.
                        _prevTime = DateTime.Now;
                        _timeoutTimer.Start();
                    }
                }
            }
        }
        /// <summary>Start an IO query list process.</summary>
        /// <param name="queries">List of queries. When naming "queries[i]"; when null, undone queries will be taken and proceed.</param>
        /// <param name="ignoreEmptyQuery">If to ignore empty query.</param>
        /// <param name="extraRestriction">Extra restriction added to begin / move on to next query.</param>
        /// <remarks>Should be called only if <see cref="IQuery.InQuery"/> is false.</remarks>
        /// <exception cref="InvalidOperationException">The method is called when a call is still in process, that is <see cref="IQuery.InQuery"/> is true.</exception>
        public virtual void BeginQuery(string[] queries, bool ignoreEmptyQuery = true, Func<string, bool> extraRestriction = null)
        {
            lock (_queryLock)
            {
                if (_inQuery)
                    throw new InvalidOperationException();
                // empty query could potentially complete queries immediately
                _ignoreEmptyQuery = ignoreEmptyQuery;
                _extraRestriction = extraRestriction;
                // Null replays a copy of the recorded failures. The failure list itself is not
                // cleared here.
                if (queries == null) queries = _failList.ToArray();
                // An empty list starts nothing and returns without a message.
                if (queries.Length == 0)
                    // wait for events
                    return;

                // find cuerntly available query
                _currQueryIndex = 0;
                var firstQuery = queries[_currQueryIndex];
                // The precedence is (ignore && blank) || (restriction rejects). If every entry is
                // skipped, nothing starts.
                while (_ignoreEmptyQuery && firstQuery.IsNullOrEmptyOrBlank()
                    || extraRestriction != null && !extraRestriction(firstQuery))
                {
                    _currQueryIndex++;
                    if (_currQueryIndex >= queries.Length)
                        // wait for events
                        return;
                    firstQuery = queries[_currQueryIndex];
                }

                // record import query list
                // "currQueryList == null" also has the functionality to "isolate" a query
                _currQueryList = queries.Length > 1 ? queries : null;
                // The lock is re-entered on the same thread inside BeginQuery(string).
                BeginQuery(firstQuery);
            }
        }
        /// <summary>Start an IO query list process with <see cref="_failList"/>.</summary>
        private void _queryFailList()
        {
            // record failed items, retry at BeginQuery()
            string[] failedQueries;
            // The failures are copied and cleared together, so failures from the retry round
            // collect in a fresh list.
            lock (_failList)
            {
                failedQueries = _failList.ToArray();
                _failList.Clear();
            }
            // BeginQuery throws while _inQuery is true, so callers clear it first.
            BeginQuery(failedQueries, true);
        }

        /// <summary>Gets/sets whether to retry when all queries finished.</summary>
        /// <seealso cref="MaxRetry"/>
        protected bool AutoRetry { get; set; }
        /// <summary>Gets/sets whether to start new query after current one failed.</summary>
        protected bool AutoContinue { get; set; }

        /// <summary>Remember to set <see cref="QueryList"/> before first query and keep <see cref="QueryList"/> as long as the whole IO query process is finished.</summary>
        /// <exception cref="InvalidOperationException">Queries list <see cref="_currQueryList"/> is null.</exception>
        protected virtual void NextQuery()
        {
            // Timers are stopped before deciding what comes next, so no tick runs in between.
            _timeoutTimer.Stop(); _pgLoadTimer.Stop();
            // Callers in this class check for a list first; the clean-up path relies on the list
            // still being set.
            if (_currQueryList == null)
                throw new InvalidOperationException();
            lock (_queryLock)
            {
                // default clean-up mode
                if (!_isCleaning && EnableCleanUp)
                {
                    // The first call only navigates to the blank page. The status-change handler
                    // calls back in, and that second pass reaches the index advance.
                    _isCleaning = true;
                    _browser.Navigate(_blankUrl);
                    return;
                }
                // Clearing the flag here lets the next query's clean-up happen again.
                _isCleaning = false;

                // find current available query
                if (++_currQueryIndex == _currQueryList.Length)
                {
                    // reached end, check if retry needed, end if not
                    if (_failList.Count > 0 && _currRetry < _maxRetry && AutoRetry)
                    {
                        // Cleared before restarting the list, because BeginQuery(string[]) throws
                        // while a query is running.
                        _inQuery = false;
                        _currRetry++;
                        _queryFailList();
                    }
                    else
                    {
                        // done
                        _inQuery = false;
                        // Full reset so that QueryCount, CurrentQueryIndex and the retry counter
                        // start fresh for the next run.
                        _browser.Stop();
                        _currentQuery = null;
                        _currQueryList = null;
                        _currQueryIndex = -1;
                        _currRetry = 0;
                        if (_messageGenerated != null) _messageGenerated(QueryMessages.AllDone, null);
                    }
                    return;
                }

                var currQ = _currQueryList[_currQueryIndex];
                // This uses the same skip rule as BeginQuery(string[]), with the settings stored
                // from that call.
                while (_ignoreEmptyQuery && currQ.IsNullOrEmptyOrBlank()
                    || _extraRestriction != null && !_extraRestriction(currQ))
                {
                    _currQueryIndex++;
                    if (_currQueryIndex >= _currQueryList.Length)
                    {
                        // reached end, check if retry needed, end if not
                        if (_failList.Count > 0 && _currRetry < _maxRetry && AutoRetry)
                        {
                            _inQuery = false;
                            _currRetry++;
                            _queryFailList();
                        }
                        else
                        {
                            // done
                            _inQuery = false;
                            _browser.Stop();
                            _currentQuery = null;
                            _currQueryList = null;
                            _currQueryIndex = -1;
                            _currRetry = 0;
                            if (_messageGenerated != null) _messageGenerated(QueryMessages.AllDone, null);
                        }
                        return;
                    }
                    currQ = _currQueryList[_currQueryIndex];
                }
                // Must be cleared, or BeginQuery(string) throws InvalidOperationException.
                _inQuery = false;
                BeginQuery(currQ);
            }
        }

        /// <summary>Resets timer of current trip of query to extend valid query time.</summary>
        /// <see cref="EnableTimeOut"/>
        protected void ResetTimeout()
        {
            _timeoutTimer.Reset();
        }
        /// <summary>Gets/sets to enable/disable timeout for current query.</summary>
        public bool EnableTimeOut { get; set; }

        /// <summary>Search query url.</summary>
        protected abstract void QueryResultProcess();
        /// <summary>Handle course of action when [QueryResultProcess] is unable to process search result.</summary>
        /// <remarks>Mandatory at least calling <see cref="IQuery.ReportFailure"/> to confirm query failure.</remarks>
        protected abstract void QueryFailureProcess();

        /// <summary>Url for blank page navigated for cleaning.</summary>
        private const string _blankUrl = "about:blank";

        //控件
        private WebBrowser _browser;
        private Timer _timeoutTimer;
        private Timer _pgLoadTimer;

        // Query Status
        private bool _inQuery;
        private string _currentQuery; // current query item, a query set for only one line
        private object _queryLock;
        private string[] _currQueryList;
        private int _currQueryIndex;
        private List<string> _failList;
        private int _maxRetry;
        private int _currRetry; // current number of retry
        private bool _firstOpen;
        private bool _currFailed;
        private int _currProgress;
        private DateTime _prevTime;
        private int _pgLoadWait, _retryPgLoadWait; // in millisecond; page will be checked at this frequency to find out if load completed

        // scrolling related
        private int _prevHeight;
        private int _currTrip;
        private int _currStep;

        // Events
        private Action<QueryMessages, object> _messageGenerated;

        private bool _isTimeOut;

        private bool _ignoreEmptyQuery;
        private Func<string, bool> _extraRestriction;

        /// <summary>Gets/sets the progress of the whole IO query. Use <see cref="Progress"/> to trace progress of each individual query.</summary>
        /// <seealso cref="IQuery.Progress"/>
        public int Progress { get; protected set; }// indicate progress of current query

        /// <summary>Gets/sets whether to enable clean-up after each query.</summary>
        public bool EnableCleanUp { get; set; }
        
        private bool _isCleaning;
    }
}
