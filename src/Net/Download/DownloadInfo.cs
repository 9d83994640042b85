using System.IO;
using System.Text;
using System.Timers;
using System_Extension_Library.System.Net.Download;

namespace System.Net.Download
{
    /// <summary>
    /// Called when a download has finished or made progress.
    /// </summary>
    public delegate void DownloadCallback(DownloadInfo info);

    public enum DownloadState
    {
        NotStarted,
        Downloading,
        Completed,
        Error,
        TimeoutOrStopped
    }

    /// <summary>
    /// One download into a caller's stream: what to fetch, through which proxy, and how it went.
    /// A chunk that takes longer than the timeout stops the download after that chunk.
    /// </summary>
    public class DownloadInfo
    {
        internal int _readlen, _dcount, _beginlen, _finishlen, _len, _restime, _totaltime;
        internal Stream _stream;
        internal Proxy.Proxy _proxy;
        internal DownloadState _status;
        internal DateTime _begintime, _stoptime;
        internal TimeoutWatcher _timeoutWatcher;
        internal long _envbytes;
        internal bool _envfail, _stop, _callbackcalled;
        internal HttpWebResponse _response;
        internal object _stoplock = new object();
        internal double _speed;
        internal Exception _exp;
        internal DownloadCallback _callback;
        string _url;

        public DownloadInfo(string url, Proxy.Proxy proxy, Stream stream, int readlen, int timeout)
            : this(url, proxy, stream, readlen, timeout, null)
        {
        }

        public DownloadInfo(string url, Proxy.Proxy proxy, Stream stream, int readlen, int timeout, DownloadCallback callback)
        {
            _url = url;
            _proxy = proxy;
            _stream = stream;
            _readlen = readlen;
            _callback = callback;
            Encoding = Encoding.UTF8;
            _timeoutWatcher = new TimeoutWatcher(timeout, () =>
            {
                lock (_stoplock)
                {
                    _stop = true;
                }
            });
        }

        public string RequestURL { get { return _url; } }
        public Proxy.Proxy Proxy { get { return _proxy; } }
        public Stream Stream { get { return _stream; } }
        public DownloadState Status { get { return _status; } }

        /// <summary>
        /// The encoding GetString decodes with; UTF-8 unless set.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Free for the code that runs the download, e.g. the work item that waits for it.
        /// </summary>
        public object InternalArgument { get; set; }

        /// <summary>
        /// The length of the whole resource, resumed bytes included; 0 until the response comes.
        /// </summary>
        public int Length { get { return _len; } }

        /// <summary>
        /// The part of the resource in the stream, from 0 to 1.
        /// </summary>
        public double Proportion { get { return _len == 0 ? 0 : (double)_finishlen / _len; } }

        /// <summary>
        /// Milliseconds the last run has taken, until now while it is running.
        /// </summary>
        public int LastDownloadTime
        {
            get { return (int)((_status == DownloadState.Downloading ? DateTime.Now : _stoptime) - _begintime).TotalMilliseconds; }
        }

        /// <summary>
        /// Bytes per millisecond of the last run.
        /// </summary>
        public double AverageSpeed
        {
            get
            {
                int time = LastDownloadTime;
                return time <= 0 ? 0 : (double)(_finishlen - _beginlen) / time;
            }
        }

        /// <summary>
        /// The downloaded text; only for a completed download into a MemoryStream.
        /// </summary>
        public string GetString()
        {
            if (_status != DownloadState.Completed)
                throw new InvalidOperationException(DownloadResources.ERR_DownloadEx_DownloadNotCompleted);
            var ms = _stream as MemoryStream;
            if (ms == null)
                throw new InvalidOperationException(DownloadResources.ERR_DownloadEx_NotAMemoryStream);
            return Encoding.GetString(ms.ToArray());
        }
    }
}
