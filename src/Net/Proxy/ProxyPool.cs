using System.Linq;

namespace System.Net.Proxy
{
    /// <summary>
    /// 提供代理服务器池项事件数据。
    /// </summary>
    public class ProxyPoolItemEventArgs : EventArgs
    {
        private ProxyPoolItem m_item;

        /// <summary>
        /// 执行<see cref="ProxyPoolItemEventArgs"/>的新例子。
        /// </summary>
        /// <param name="item">相应的代理服务器池项。</param>
        public ProxyPoolItemEventArgs(ProxyPoolItem item)
        {
            m_item = item;
        }

        /// <summary>
        /// 获取相应的代理服务器池项。
        /// </summary>
        public ProxyPoolItem Item
        {
            get
            {
                return m_item;
            }
        }
    }

    /// <summary>
    /// 提供代理服务器池项目报告数据。
    /// </summary>
    public class ProxyPoolItemReportedEventArgs : ProxyPoolItemEventArgs
    {
        private string m_host;
        private int m_len;
        private int m_time;
        private double m_rel;
        private bool m_failed;

        /// <summary>
        /// 执行<see cref="ProxyPoolItemReportedEventArgs"/>的新例子。
        /// </summary>
        /// <param name="host">测试的主机。</param>
        /// <param name="len">测试长度。</param>
        /// <param name="time">用时。</param>
        /// <param name="reliability">OK舍弃：已废弃属性，该属性被弃用了。</param>
        /// <param name="item">相应的代理服务器池项。</param>
        /// <param name="fail">是否是特定主机和代理测试失败。</param>
        public ProxyPoolItemReportedEventArgs(string host, int len, int time, double reliability, ProxyPoolItem item, bool fail) : base(item)
        {
            m_host = host;
            m_len = len;
            m_time = time;
            m_rel = reliability;
            m_failed = fail;
        }

        /// <summary>
        /// 获取测试的主机。
        /// </summary>
        public string Host
        {
            get
            {
                return m_host;
            }
        }

        /// <summary>
        /// 获取测试的信息长度。
        /// </summary>
        /// <exception cref="System.InvalidOperationException">测试失败，无法读取。</exception>
        public int Length
        {
            get
            {
                // When the report is for a failure, Length, Time and Reliability throw; read Fail
                // first.
                if (m_failed) throw new InvalidOperationException(Properties.Resources.ERR_ProxyPool_ItemReportedEventArgs_Fail);

                return m_len;
            }
        }

        /// <summary>
        /// 获取用时。
        /// </summary>
        /// <exception cref="System.InvalidOperationException">测试失败，无法读取。</exception>
        public int Time
        {
            get
            {
                if (m_failed) throw new InvalidOperationException(Properties.Resources.ERR_ProxyPool_ItemReportedEventArgs_Fail);

                return m_time;
            }
        }

        /// <summary>
        /// OK舍弃：使用运行时间返回的可靠性。该属性被弃用了，只返回当前次测试的可靠性。
        /// </summary>
        /// <exception cref="System.InvalidOperationException">测试失败，无法读取。</exception>
        public double Reliability
        {
            get
            {
                if (m_failed) throw new InvalidOperationException(Properties.Resources.ERR_ProxyPool_ItemReportedEventArgs_Fail);

                return m_rel;
            }
        }

        /// <summary>
        /// 获取是否是特定主机和代理测试失败。
        /// </summary>
        public bool Fail
        {
            get
            {
                return m_failed;
            }
        }
    }

    /// <summary>
    /// 代理服务器池
    /// </summary>
    public sealed class ProxyPool : System.Collections.Generic.IEnumerable<ProxyPoolItem>
    {
        /// <summary>
        /// 一轮总计使用的代理数量，用于均衡分配代理
        /// </summary>
        const int _use_per_round = 20;

        internal System.Collections.Generic.Dictionary<string, ProxyPoolItem> _proxyaddrs;
        internal System.Collections.Generic.List<ProxyPoolItem> _records;

        /// <summary>
        /// 添加项锁
        /// </summary>
        object m_addlock;

        /// <summary>
        /// 添加代理服务器池项后发生。
        /// </summary>
        public event EventHandler<ProxyPoolItemEventArgs> ItemAdded;

        /// <summary>
        /// 在代理服务器池选择了项后发生。
        /// </summary>
        public event EventHandler<ProxyPoolItemEventArgs> ItemPicked;

        /// <summary>
        /// Layout: an Int32 count, then for each entry an uncompressed, length-prefixed key string
        /// followed by the item's own data. The stream constructor reads it back in this exact
        /// order.
        /// </summary>
        internal void Save(System.IO.Stream fs)
        {
            // Only the items that save themselves are counted and written.
            var saved = _proxyaddrs.Where(n => n.Value.Saved).ToList();
            System.IO.StreamEx.WriteInt32(fs, saved.Count);
            foreach (var n in saved)
            {
                System.IO.StreamEx.WriteString(fs, n.Key, compress: System.IO.Compression.ByteCompressionMethods.None, haslen: true);    //写入数据
                n.Value.Save(fs);
            }
        }

        /// <summary>
        /// Restores the layout written by Save. Items go straight into both collections without
        /// raising ItemAdded.
        /// </summary>
        internal ProxyPool(System.IO.Stream fs) : this()
        {
            int l = System.IO.StreamEx.ReadInt32(fs);
            while (l-- > 0)
            {
                var key = System.IO.StreamEx.ReadString(fs, true);
                ProxyPoolItem item = new ProxyPoolItem(fs);
                _proxyaddrs.Add(key, item);
                _records.Add(item);
            }
        }

        /// <summary>
        /// 增加一个代理服务器项
        /// </summary>
        /// <param name="item"></param>
        void _add(ProxyPoolItem item, string addr)
        {
            // The dictionary and the list are updated together under the lock, so both hold the
            // same items. A duplicate addr throws from Dictionary.Add before the list is touched.
            lock (m_addlock)
            {
                _proxyaddrs.Add(addr, item);
                _records.Add(item);

                if (ItemAdded != null)
                {
                    ItemAdded(this, new ProxyPoolItemEventArgs(item));
                }
            }
        }

        /// <summary>
        /// 获取代理服务器池的所有代理服务器列表。
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Proxy> Proxys
        {
            get
            {
                int len = _records.Count;
                Proxy[] rets = new Proxy[len];
                for (int i = 0; i < len; i++)
                {
                    rets[i] = _records[i]._getproxy();
                }
                return new System.Collections.ObjectModel.ReadOnlyCollection<Proxy>(rets);
            }
        }

        /// <summary>
        /// 获取代理服务器池中包含的代理数量。
        /// </summary>
        public int Count
        {
            get
            {
                return _records.Count;
            }
        }

        /// <summary>
        /// 获取代理服务器池所有代理总使用次数。
        /// </summary>
        public int TotalProxyUse
        {
            get
            {
                // UseCount is summed over all items; an empty pool gives 0.
                return _records.Sum(n => n.UseCount);
            }
        }

        /// <summary>
        /// User: 用户要求的速度
        /// </summary>
        public double RequiredSpeed { get; set; }

        /// <summary>
        /// User: 用户要求的速度权重
        /// </summary>
        public double RequiredSpeedWeight { get; set; }

        /// <summary>
        /// 获取此代理服务器池中各代理服务器的最小下载速度统计值。
        /// </summary>
        public double MinimumSpeed
        {
            get
            {
                // Min and Max throw InvalidOperationException on an empty pool.
                return _records.Min(n => n.GeneralStatistic.RecentSpeed);
            }
        }

        /// <summary>
        /// 获取此代理服务器池中各代理服务器的最大下载速度统计值。
        /// </summary>
        public double MaximumSpeed
        {
            get
            {
                return _records.Max(n => n.GeneralStatistic.RecentSpeed);
            }
        }

        /// <summary>
        /// 比较两个代理统计对象的优先级，如果第一个优先级高返回1，第二个优先级高返回-1，相等返回0。
        /// </summary>
        public System.Collections.Generic.IComparer<NetworkSpeedStatistic> ProxyStatisticComparer { get; set; }

        /// <summary>
        /// 添加报告后发生。
        /// </summary>
        public event EventHandler<ProxyPoolItemReportedEventArgs> ItemReported;

        /// <summary>
        /// 向代理服务器池报告代理服务器测试数据。
        /// </summary>
        /// <param name="proxy">使用的代理，null表示没有使用代理服务器。</param>
        /// <param name="host">测试从此主机获取。</param>
        /// <param name="length">获取数据长度。</param>
        /// <param name="time">花费时间。</param>
        /// <param name="reliability">[已启用]可靠性0,1。</param>
        public void Report(Proxy proxy, string host, int length, int time, double reliability)
        {
            string addr;
            //已经使用的代理并不为空值
            if (proxy == null)
            {
                // Direct connections are all recorded under the one key "noproxy".
                addr = "noproxy";
            }
            else
            {
                addr = proxy.Address.AbsoluteUri;
            }

            ProxyPoolItem item;
            // The check and the add share the add lock, so two first reports for one address
            // make one item.
            lock (m_addlock)
            {
                if (!_proxyaddrs.ContainsKey(addr))                 //代理的名字不包含在已知地址列表中
                {
                    item = new ProxyPoolItem(proxy);
                    _add(item, addr);
                }
                else
                {
                    item = _proxyaddrs[addr];
                }
            }

            item._report(host, length, time, reliability);
            // Releases the use that Pick took with _useproxy. This overload returns it; the
            // DownloadInfo overload does not.
            item._releaseproxy();

            if (ItemReported != null)
            {
                ProxyPoolItemReportedEventArgs e = new ProxyPoolItemReportedEventArgs(host, length, time, reliability, item, false);
                ItemReported(this, e);
            }
        }

        /// <summary>
        /// 使用下载项报告代理状况。如果此任务使用的代理不在本代理服务器池，则自动添加此代理到代理服务器池。只有已经完成的结果才能被报告。
        /// </summary>
        /// <param name="ditem">已完成的下载项结果</param>
        public void Report(System.Net.Download.DownloadInfo ditem)
        {
            // Only completed downloads can be reported; anything else throws ArgumentException.
            if (ditem.Status != System.Net.Download.DownloadState.Completed)
            {
                throw new ArgumentException(Properties.Resources.ERR_ProxyPool_DownloadItemNotAcceptable);
            }

            string addr;
            if (ditem.Proxy == null)
            {
                addr = "noproxy";
            }
            else
            {
                addr = ditem._proxy.Address.AbsoluteUri;
            }

            ProxyPoolItem item;
            lock (m_addlock)
            {
                if (!_proxyaddrs.ContainsKey(addr))
                {
                    item = new ProxyPoolItem(ditem.Proxy);
                    _add(item, addr);
                }
                else
                {
                    item = _proxyaddrs[addr];
                }
            }

            int len = ditem.Length;
            int time = ditem.LastDownloadTime;

            // RequestURL must be an absolute URI, or the Uri constructor throws.
            string host = new Uri(ditem.RequestURL).Host;
            item._report(host, ditem.Length, ditem.LastDownloadTime, ditem.Proportion);

            if (ItemReported != null)
            {
                ProxyPoolItemReportedEventArgs e = new ProxyPoolItemReportedEventArgs(host, len, time, ditem.Proportion, item, false);
                ItemReported(this, e);
            }
        }

        /// <summary>
        /// 报告代理服务器出现失败。
        /// </summary>
        /// <param name="proxy">使用的代理。</param>
        /// <param name="host">请求失败的主机。</param>
        /// <returns>有此代理记录返回true,否则返回false。</returns>
        public bool ReportFailure(Proxy proxy, string host)
        {
            // A null proxy is the direct connection, recorded as "noproxy". Unknown proxies are
            // not added; the method just returns false.
            string addr = proxy == null ? "noproxy" : proxy.Address.AbsoluteUri;
            if (!_proxyaddrs.ContainsKey(addr)) return false;
            ProxyPoolItem item = _proxyaddrs[addr];
            item._reportfail(host);
            item._releaseproxy();

            if (ItemReported != null)
            {
                ProxyPoolItemReportedEventArgs e = new ProxyPoolItemReportedEventArgs(host, 0, 0, 0, item, true);
                ItemReported(this, e);
            }

            return true;
        }

        /// <summary>
        /// 从代理服务器池获取一个更合适的代理服务器。
        /// </summary>
        /// <param name="host">目标主机。</param>
        /// <returns>准备使用的代理服务器。</returns>
        public Proxy Pick(string host)
        {
            // The last dot-separated label is used as the TLD. A host with no dot is its own TLD.
            string tld = host.Split('.').Last();            //主机的顶级域名

            int count = _records.Count;             //项目总数
            double totalWeight = 0;           //项目总重量
            int rounds = 0;       //目前已经使用次数累计
            int totalUses = 0;       //代理使用总数
            double minspeed = double.MaxValue;    //最小的项目速度用于确定使用次数
            int acceptedCount = 0;        //满足速度要求的项目计数

            //缓存各代理的统计数据，加快检索速度
            NetworkSpeedStatistic[] statistics = new NetworkSpeedStatistic[count];

            // Statistics lookup order: by exact host, then by TLD, then general. Each entry is
            // cached in statistics for the selection pass.
            for (int i = 0; i < count; i++)
            {
                var record = _records[i];
                NetworkSpeedStatistic statistic;
                //如果有专门对此主机的统计
                if (record.HostSpecifiedStatistic.ContainsKey(host))
                {
                    statistic = record.HostSpecifiedStatistic[host];
                }
                //如果有含顶级域名的统计
                else if (record.TLDSpecificStatistic.ContainsKey(tld))
                {
                    statistic = record.TLDSpecificStatistic[tld];
                }
                //无专门对此主机的统计，使用一般统计
                else
                {
                    statistic = record.GeneralStatistic;
                }

                //缓存此代理的统计数据，加快索引速度
                statistics[i] = statistic;

                double itemWeight = statistic.RecentSpeed;                                     //项目权重，最近测得某个代理的速度值
                totalWeight += itemWeight;                                             //所有项目的总权重
                totalUses += record.UseCount;                                                     //代理使用总数量
                if (minspeed > itemWeight) minspeed = itemWeight;                     //最小速度
                if (itemWeight > RequiredSpeed) acceptedCount++;                         //接受项目
            }
            // A round is 20 uses. rounds counts the rounds so far plus one; for example, totalUses=45
            // gives rounds=3.
            rounds = (totalUses / _use_per_round) + 1;    //第一次轮次的次数

            // The required-speed filter applies only when more than two proxies exceed
            // RequiredSpeed, so the filter never empties the candidate set.
            bool judgeRequiredSpeed = acceptedCount > 2;                                          //应该对用户要求做出判断
            //最小速度权重低于用户要求权重 并且有足够满足权重要求的项目
            bool judgeRequiredSpeedWeight = (minspeed / totalWeight) < RequiredSpeedWeight &&
                statistics.Where(n => ((double)n.RecentSpeed / totalWeight) > RequiredSpeedWeight).Count() > 2;
            NetworkSpeedStatistic selected = null;
            int choice = 0;

            for (int i = 0; i < _records.Count; i++)
            {
                var current = statistics.ElementAt(i);
                //代理不可用并且代理重试计数用完了，就不必考虑
                if (current.Disabled && !current.Retryable) continue;

                double currentSpeed = current.RecentSpeed;                             //当前代理速度
                //满足用户要求并且此代理速度达到用户要求
                if (judgeRequiredSpeed && currentSpeed < RequiredSpeed) continue;

                double currentWeight = currentSpeed / totalWeight;                        //当前代理速度权重
                if (judgeRequiredSpeedWeight && (currentWeight) < RequiredSpeedWeight) continue;            //满足用户要求速度权重并且此代理的权重达到用户要求

                // Quota per proxy: its speed share times the allowed uses, plus one. For example,
                // a share of 0.25 with rounds=2 gives (int)(0.25*2*20)+1 = 11, so the proxy
                // qualifies while UseCount < 11.
                if (_records[i].UseCount < (int)((currentWeight) * (rounds) * (_use_per_round)) + 1)
                {
                    // The default comparer returns -1 whenever selected is null, so the first
                    // eligible proxy is always taken.
                    if (ProxyStatisticComparer.Compare(selected, current) == -1)         //获取更好的统计
                    {
                        selected = current;
                        choice = i;
                    }

                    // Each eligible proxy raises totalUses and may lift rounds, which loosens the quota
                    // for proxies later in the list.
                    totalUses += 1;
                    rounds = (totalUses / _use_per_round) + 1;    //第一轮次的次数
                }
            }
            // If no proxy qualified, choice stays 0 and the first record is used anyway. An empty
            // pool throws here.
            var item = _records[choice];
            Proxy proxy = item._useproxy();
            if (ItemPicked != null)
            {
                ItemPicked(this, new ProxyPoolItemEventArgs(item));
            }
            return proxy;
        }

        /// <summary>
        /// 创建一个代理服务器池。
        /// </summary>
        public ProxyPool()
        {
            _records = new System.Collections.Generic.List<ProxyPoolItem>();
            _proxyaddrs = new System.Collections.Generic.Dictionary<string, ProxyPoolItem>();
            m_addlock = new object();
            this.ProxyStatisticComparer = new _defaultcomparer();
        }

        /// <summary>
        /// 使用指定的比较器创建一个代理服务器池。
        /// <remarks>如果代理服务器统计状态比较器为null则使用默认的比较方式。</remarks>
        /// </summary>
        /// <param name="comparer">代理服务器统计状态比较器。</param>
        public ProxyPool(System.Collections.Generic.IComparer<NetworkSpeedStatistic> comparer):this()
        {
            if (comparer == null)
            {
                this.ProxyStatisticComparer = new _defaultcomparer();
            }
            else
            {
                this.ProxyStatisticComparer = comparer;
            }
        }

        #region MyRegion
        /// <summary>
        /// Speeds within ±10% count as equal, and then variance within ±5% counts as equal. Beyond
        /// those bands, higher speed and, oddly, higher variance both rank higher. The result is
        /// never 0: on full ties x wins only if it is strictly faster.
        /// </summary>
        class _defaultcomparer : System.Collections.Generic.IComparer<NetworkSpeedStatistic>
        {
            /// <summary>
            /// 比较规则：
            /// RecentSpeed(');' 之前一个属性为优先级高的要求):
            /// 先比较近期速度，速度相等的情况下: 如果前面的Object是null.则相对后面的Object优先级低;
            /// 速度比后面的Object不大不小的情况下:先比较方差，方差小于后面的Object的速度方差的95%的时候返回优先级低,优先级高于后面的Object的速度方差的101%返回优先级高,否则认为优先级相同;
            /// 方差基本相同的情况下:  检索之前传入的两个(判断之前)的Object素具的RecentSpeed是大是小,返回对应的值;
            /// </summary>
            /// <param name="x">Object1</param>
            /// <param name="y">Object2</param>
            /// <returns>
            /// 一个和带符号整数，指示 x 与 y 的相对值。 
            /// 则返回 1,2中优先级高的一个 - 1,0中优先级高的一个
            /// </returns>
            int System.Collections.Generic.IComparer<NetworkSpeedStatistic>.Compare(NetworkSpeedStatistic x, NetworkSpeedStatistic y)
            {
                // A null x ranks lower before y is even checked, so Compare(null, null) returns
                // -1.
                if (x == null) return -1;
                if (y == null) return 1;
                if (x.RecentSpeed > y.RecentSpeed * 1.1) return 1;        //速度快10%
                if (x.RecentSpeed < y.RecentSpeed * 0.9) return -1;
                if (x.Variance > y.Variance * 1.05) return 1;
                if (x.Variance < y.Variance * 0.95) return -1;
                if (x.RecentSpeed > y.RecentSpeed) return 1;        //优先级高
                return -1;
            }
        }
        #endregion

        #region 实现IEnumerable
        System.Collections.Generic.IEnumerator<ProxyPoolItem> System.Collections.Generic.IEnumerable<ProxyPoolItem>.GetEnumerator()
        {
            // The lock covers only the snapshot; ProxyPoolEnum copies the list, so later adds
            // don't affect an enumeration already in progress.
            lock (m_addlock)
            {
                return new ProxyPoolEnum(_records);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (m_addlock)
            {
                return new ProxyPoolEnum(_records);
            }
        }
        #endregion
    }

    class ProxyPoolEnum : System.Collections.Generic.IEnumerator<ProxyPoolItem>
    {
        int _current;
        ProxyPoolItem[] _items;

        internal ProxyPoolEnum(System.Collections.Generic.List<ProxyPoolItem> list)
        {
            this._current = -1;
            this._items = list.ToArray();
        }

        ProxyPoolItem System.Collections.Generic.IEnumerator<ProxyPoolItem>.Current
        {
            get { return _items[_current]; }
        }                   //泛型

        void IDisposable.Dispose() { }

        object System.Collections.IEnumerator.Current
        {
            get { return _items[_current]; }
        }                                       //实现接口

        /// <summary>
        /// There is no bound check in Current; reading it before MoveNext or after the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            _current++;
            return _current < _items.Length;
        }           //实现接口

        void System.Collections.IEnumerator.Reset()
        {
            _current = -1;
        }        //实现接口

    }

}
