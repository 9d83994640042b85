/*
 * Tracks one proxy's use count and its transfer statistics at three levels: overall, per host, and
 * per last dot-separated segment of the host. The pool reports each finished request through
 * _report or _reportfail, which update the three levels in that order. _useproxy and _releaseproxy
 * are called in pairs to count current users. Save and the stream constructor share one layout,
 * each list prefixed by an Int32 count, so the two must change together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;

namespace System.Net.Proxy
{
    /// <summary>代理池项。
    /// </summary>
    public class ProxyPoolItem
    {
        /// <summary>
        /// Raised by _useproxy and lowered by _releaseproxy, and only those calls change it, so
        /// each use must be released once.
        /// </summary>
        int _useCount;
        Proxy _proxy;
        NetworkSpeedStatistic _general;
        /// <summary>
        /// One dictionary is keyed by the full host, the other by the text after the host's last
        /// dot.
        /// </summary>
        Dictionary<string, NetworkSpeedStatistic> _records,_suffix_records;
        /// <summary>
        /// 获取此实例所关联的代理的位置信息。
        /// </summary>
        public Uri ProxyUri { get { return _proxy == null ? null : _proxy.Address; } }
        /// <summary>
        /// 获取最近更新的时间。
        /// </summary>
        public DateTime LastUpdate { get { return _general.LastUpdate; } }
        /// <summary>
        /// 获取最近成功更新的时间。
        /// </summary>
        public DateTime LastSuccessfulUpdate { get { return _general.LastNormalUpdate; } }
        /// <summary>
        /// The general statistic always updates, even for a null or empty host; such a host then
        /// skips the keyed records.
        /// </summary>
        internal void _report(string host, int len, int time, double reliability)
        {
            _general._update(len, time, reliability);
            if (host.IsNullOrEmpty()) return;
            if (!_records.ContainsKey(host))
            {
                // A host's first report creates its record from this sample instead of updating an
                // empty one.
                _records.Add(host, new NetworkSpeedStatistic(len, time, reliability));
            }
            else _records[host]._update(len, time, reliability);
            //Get TLD.
            var tld = host.Split('.').Last();
            // Splitting on '.' and taking the last part gives "org" for "a.b.org", and the whole
            // host when it has no dot.
            if (!_suffix_records.ContainsKey(tld))
            {
                _suffix_records.Add(tld, new NetworkSpeedStatistic(len, time, reliability));
            }
            else _suffix_records[tld]._update(len, time, reliability);
        }
        internal void _reportfail(string host)
        {
            _general._update_fail();
            if (host.IsNullOrEmpty()) return;
            if (!_records.ContainsKey(host))
            {
                // A host's first failure adds a new default statistic; later failures call
                // _update_fail on it.
                _records.Add(host, new NetworkSpeedStatistic());
            }
            else _records[host]._update_fail();
            //Get TLD.
            var tld = host.Split('.').Last();
            if (!_suffix_records.ContainsKey(tld))
            {
                _suffix_records.Add(tld, new NetworkSpeedStatistic());
            }
            else _suffix_records[tld]._update_fail();
        }
        /// <summary>
        /// Returns the proxy without counting a use, unlike _useproxy.
        /// </summary>
        internal Proxy _getproxy()
        {
            return _proxy;
        }
        internal Proxy _useproxy()
        {
            _useCount++;
            return _proxy;
        }
        internal void _releaseproxy()
        {
            _useCount--;
        }
        /// <summary>
        /// 获取此实例关联的代理的使用次数。
        /// </summary>
        public int UseCount
        {
            get { return _useCount; }
        }

        /// <summary>
        /// 获取此实例关联的代理的常规统计信息。
        /// </summary>
        public NetworkSpeedStatistic GeneralStatistic { get { return _general; } }
        /// <summary>
        /// 获取此实例关联的代理的Host特定统计信息。
        /// </summary>
        public Dictionary<string, NetworkSpeedStatistic> HostSpecifiedStatistic { get { return _records; } }
        /// <summary>
        /// 获取此实例关联的代理的顶级域特定统计信息。
        /// </summary>
        public Dictionary<string, NetworkSpeedStatistic> TLDSpecificStatistic { get { return _suffix_records; } }
        /// <summary>
        /// Statistics start empty. The proxy may be null, in which case ProxyUri is null and Saved
        /// is false.
        /// </summary>
        internal ProxyPoolItem(Proxy proxy)
        {
            _proxy = proxy;
            _general = new NetworkSpeedStatistic();
            _records = new Dictionary<string, NetworkSpeedStatistic>();
            _suffix_records = new Dictionary<string, NetworkSpeedStatistic>();
        }
        internal ProxyPoolItem(IO.Stream fs)
        {
            _proxy = fs.ReadProxy();
            _general = new NetworkSpeedStatistic(fs);
            _records = new Dictionary<string, NetworkSpeedStatistic>();
            _suffix_records = new Dictionary<string, NetworkSpeedStatistic>();
            // Count-prefixed host records follow the general statistic, in the order Save writes
            // them.
            int count = IO.StreamEx.ReadInt32(fs);
            while (count-- > 0)
            {
                _records.Add(IO.StreamEx.ReadString(fs), new NetworkSpeedStatistic(fs));
            }
            count = IO.StreamEx.ReadInt32(fs);
            while (count-- > 0)
            {
                _suffix_records.Add(IO.StreamEx.ReadString(fs), new NetworkSpeedStatistic(fs));
            }
        }
        /// <summary>
        /// The pool saves only the items with a proxy that were updated recently.
        /// </summary>
        internal bool Saved
        {
            // True only when there is a proxy and its last update is within ValidSpeedHistoryTime
            // minutes of now.
            get { return _proxy != null && (DateTime.Now - LastUpdate).TotalMinutes <= NetworkSpeedStatistic.ValidSpeedHistoryTime; }
        }

        internal void Save(IO.Stream fs)
        {
            //Save the proxy.
            fs.WriteProxy(_proxy);
            _general.Save(fs);
            IO.StreamEx.WriteInt32(fs, _records.Count);
            foreach (var pair in _records)
            {
                IO.StreamEx.WriteString(fs, pair.Key, null, IO.Compression.ByteCompressionMethods.None, false, true);
                pair.Value.Save(fs);
            }
            // All host records are written, but segment records older than ValidSpeedHistoryTime
            // minutes are dropped. The count written is that of the filtered list, so the reader's
            // loop matches what follows.
            var validSuffixRecords = _suffix_records.Where(pair => (DateTime.Now - pair.Value.LastUpdate).TotalMinutes <= NetworkSpeedStatistic.ValidSpeedHistoryTime).ToList();
            IO.StreamEx.WriteInt32(fs, validSuffixRecords.Count);
            foreach (var pair in validSuffixRecords)
            {
                IO.StreamEx.WriteString(fs, pair.Key, null, IO.Compression.ByteCompressionMethods.None, false, true);
                pair.Value.Save(fs);
            }
        }
    }
}
