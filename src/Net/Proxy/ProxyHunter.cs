/*
 * Collects proxies into a failure-counted cache and tests them against URLs. UpdateCache(testurl,
 * ...) passes downloads of every due cache source to an HTML analyzing worker. Its callback,
 * m_huntedCallback, adds the found proxies, tests the cache against the URL and replays Hunt calls
 * queued meanwhile. m_innerHunt runs one download worker per test URL, and each result passes
 * through m_proxytested, which updates failure counts, reports to the pool and raises the events.
 * m_updatelock guards the update flag and queue, m_huntlock guards the test workers, and the cache
 * dictionary serves as its own lock.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Download;
using System.Text;
using System.Threading.Model;
using System.IO;
using System.Text.Analyzing;

namespace System.Net.Proxy
{
	/// <summary>
	/// A cache source URL with its page encoding and an update interval in hours; the last update
	/// starts at DateTime(0), so a new source is due at once.
	/// </summary>
	public class ProxyHunterCacheSettings
	{
		private Text.Encoding m_encoding;
		private string m_url;
		private double m_interval;
		private DateTime m_lastupdate;

		public ProxyHunterCacheSettings(string url, Text.Encoding encoding, double interval)
		{
			this.m_url = url;
			this.m_interval = interval;
			this.m_lastupdate = new DateTime(0);
			this.m_encoding = encoding;
		}

		public Text.Encoding Encoding { get { return this.m_encoding; } }
		public string CacheSourceUrl { get { return this.m_url; } }

		public double UpdateInterval { get { return this.m_interval; } }

		public double HoursSinceLastUpdate { get { return (DateTime.Now - this.m_lastupdate).TotalHours; } }

		public void NotifyUpdate() { this.m_lastupdate = DateTime.Now; }

		public void SetLastUpdateTime(DateTime time) { this.m_lastupdate = time; }
	}

	public sealed class ProxyHunter
	{
		private ProxyPool m_pool;

		private IWorker m_listingWorker;
		private Dictionary<string, IWorker> m_testWorkers;

		/// <summary>
		/// Maps each proxy to its consecutive failure count: a success resets it to 0, and the
		/// proxy is dropped once the count exceeds m_maxCacheFailure.
		/// </summary>
		private Dictionary<Proxy, int> m_proxyCache;

		private int m_maxCacheFailure;


		private object m_proxycapturedlock = new object();
		public event ProxyHuntedEventHandler ProxyCaptured;
		public event ProxyTestedEventHandler ProxyTested;

		private void m_proxytested(ProductInfo info)
		{
			lock (this.m_proxycapturedlock)
			{
				var downloadInfo = info.Product as DownloadInfo;
				// isPositive marks a proxy whose address the pool does not already list, or any
				// proxy when there is no pool; only these can raise ProxyCaptured, and only the
				// others are reported to the pool as failures.
				bool isPositive = this.m_pool == null || !this.m_pool._proxyaddrs.ContainsKey(downloadInfo.Proxy.Address.AbsoluteUri);
				bool wasSuccess = downloadInfo.Status == DownloadState.Completed;
				if (wasSuccess)
				{
					if (downloadInfo.Proxy != null)
					{
						lock (m_proxyCache)
						{
							if (!m_proxyCache.ContainsKey(downloadInfo.Proxy)) { m_proxyCache.Add(downloadInfo.Proxy, 0); }
							else { m_proxyCache[downloadInfo.Proxy] = 0; }
						}
					}
					if (this.m_pool != null) { this.m_pool.Report(downloadInfo); }
				}
				else if (!wasSuccess)
				{
					lock (m_proxyCache)
					{
						if (this.m_proxyCache.ContainsKey(downloadInfo.Proxy))
						{
							// With m_maxCacheFailure 2, the third failure in a row makes the count
							// 3 and removes the proxy; failures of uncached proxies are not
							// counted.
							m_proxyCache[downloadInfo.Proxy]++;
							if (m_proxyCache[downloadInfo.Proxy] > m_maxCacheFailure)
							{
								this.m_proxyCache.Remove(downloadInfo.Proxy);
							}
						}
					}

					if (!isPositive && this.m_pool != null)
					{
						// The failure is reported against the host of the test URL.
						this.m_pool.ReportFailure(downloadInfo.Proxy, new Uri(downloadInfo.RequestURL).Host);
					}
				}

				// ProxyCaptured fires only for a successful proxy the pool did not know, and
				// ProxyTested for every result. Both carry the exception message if there is one,
				// else the status, and both run inside m_proxycapturedlock, so these raises never
				// overlap.
				if (isPositive)
				{
					if (wasSuccess && this.ProxyCaptured != null)
					{
						this.ProxyCaptured(this, new ProxyHunterEventArgs(
							downloadInfo.Proxy,
							downloadInfo.RequestURL,
							downloadInfo._exp == null ? downloadInfo._status.ToString() : downloadInfo._exp.Message,
							downloadInfo.AverageSpeed));
					}
				}
				if (this.ProxyTested != null)
				{
					this.ProxyTested(this, new ProxyHunterEventArgs(
						downloadInfo.Proxy,
						downloadInfo.RequestURL,
						downloadInfo._exp == null ? downloadInfo._status.ToString() : downloadInfo._exp.Message,
						downloadInfo.AverageSpeed));
				}
			}
		}

		//
		//  更新队列--开始
		//

		private object m_updatelock;

		/// <summary>
		/// True while a cache update is in flight; Hunt queues its test instead of running it.
		/// </summary>
		private bool m_isupdatingcache;
		public bool IsUpdatingCache 
		{ 
			get
			{
				lock (m_updatelock)
				{
					return m_isupdatingcache;
				}
			}
		}

		private List<ProxyHunterCacheSettings> m_cacheSource;
		/// <summary>
		/// Each entry is { test URL, concurrency }, replayed by m_huntedCallback.
		/// </summary>
		private List<object[]> m_queuedTestUrls;
		private Dictionary<string, DateTime> m_lastupdateRecord;

		/// <summary>
		/// Returns false when an update is already running or no source is due, for example a
		/// 6-hour interval last updated 2 hours ago. Each due source is marked updated before its
		/// download starts, so its next due time counts from now whatever the download's outcome.
		/// </summary>
		public bool UpdateCache(string testurl, Proxy proxy, int testConcurrency)
		{
			lock (m_updatelock)
			{
				if (this.m_isupdatingcache) { return false; }
				List<DownloadInfo> downloadInfos = new List<DownloadInfo>();
				foreach (var downloadSource in this.m_cacheSource)
				{
					if (downloadSource.HoursSinceLastUpdate > downloadSource.UpdateInterval)
					{
						this.m_isupdatingcache = true;

						downloadSource.NotifyUpdate();
						if (this.m_lastupdateRecord.ContainsKey(downloadSource.CacheSourceUrl))
						{
							this.m_lastupdateRecord[downloadSource.CacheSourceUrl] = DateTime.Now;
						}
						else { this.m_lastupdateRecord.Add(downloadSource.CacheSourceUrl, DateTime.Now); }

						var info = new DownloadInfo(
							downloadSource.CacheSourceUrl,
							proxy,
							new MemoryStream(),
							1024 * 4,
							30000);
						info.Encoding = downloadSource.Encoding;
						downloadInfos.Add(info);
					}
				}

				if (downloadInfos.Count == 0) { return false; }

				var huntInfo = new ProductInfo(downloadInfos.ToArray(), new WorkerCallback(m_huntedCallback)) { Argument = new object[] { testurl, testConcurrency } };
				this.m_listingWorker.BeginWork(huntInfo);

				return true;
			}
		}
		/// <summary>
		/// Runs under m_updatelock, so Hunt calls made meanwhile block and then see the cleared
		/// flag; a product that is not a Proxy[] skips the cache test, but the flag is still
		/// cleared and the queue replayed.
		/// </summary>
		private void m_huntedCallback(ProductInfo info)
		{
			lock (m_updatelock)
			{
				Proxy[] collection = info.Product as Proxy[];
				var arguments = info.Argument as object[];
				var testurl = arguments[0] as string;
				var concurrency = (int)arguments[1];

				if (collection != null)
				{
					// This is the params overload, which only adds proxies and starts no further
					// update.
					this.UpdateCache(collection);
					this.m_innerHunt(testurl, this.m_proxyCacheKeys, concurrency);
				}

				this.m_isupdatingcache = false;

				foreach (var item in this.m_queuedTestUrls)
				{
					// Queued calls replay with updatesCache false, so they test straight away;
					// Hunt takes m_updatelock again, which Monitor allows on the same thread.
					this.Hunt(
						item[0] as string,
						(int)item[1],
						false,
						null);
				}

				this.m_queuedTestUrls.Clear();
			}
		}

		//
		//  更新队列--结束

		private object m_huntlock;

		public void Hunt(string testurl, int testConcurrency, bool updatesCache, Proxy updateProxy)
		{
			// The update callback reads and clears the queue under the same lock.
			lock (m_updatelock)
			{
				if (this.m_isupdatingcache)
				{
					m_queuedTestUrls.Add(new object[] { testurl, testConcurrency });
					return;
				}
			}

			// With updatesCache false, UpdateCache is skipped; if it returns true, the test runs
			// later from m_huntedCallback, so m_innerHunt runs here only when no update started.
			if (!updatesCache || !this.UpdateCache(testurl, updateProxy, testConcurrency))
			{
				this.m_innerHunt(testurl, this.m_proxyCacheKeys, testConcurrency);
			}
		}

		/// <summary>
		/// The cached proxies, read under the cache's own lock, which test results take too.
		/// </summary>
		private Proxy[] m_proxyCacheKeys
		{
			get { lock (m_proxyCache) return this.m_proxyCache.Keys.ToArray(); }
		}
		public void AddCacheSource(string url, Text.Encoding encoding, double interval)
		{
			var source = new ProxyHunterCacheSettings(url, encoding, interval);
			// Restores the saved last-update time, so a source known from the cache stream waits
			// out its interval.
			if (this.m_lastupdateRecord.ContainsKey(url)) { source.SetLastUpdateTime(this.m_lastupdateRecord[url]); }
			this.m_cacheSource.Add(source);
		}

		/// <summary>
		/// Adds only unknown proxies and leaves existing failure counts as they are.
		/// </summary>
		public void UpdateCache(params Proxy[] proxys)
		{
			lock (m_proxyCache)
				foreach (var item in proxys)
				{
					if (!m_proxyCache.ContainsKey(item)) { m_proxyCache.Add(item, 0); }
				}
		}

		internal void m_innerHunt(string testurl, Proxy[] proxys, int concurrency)
		{
			lock (m_huntlock)
			{
				// A URL already under test is ignored until its worker reports all products
				// processed; the handler then removes the entry, using the ControlWorker's
				// Argument, which holds the URL.
				if (m_testWorkers.ContainsKey(testurl)) { return; }

				DownloadInfo[] infos = new DownloadInfo[proxys.Length];
				int count = 0;
				foreach (var item in proxys)
				{
					var info = new DownloadInfo(
						testurl,
						item,
						new MemoryStream(),
						1024 * 4,
						30000);
					infos[count++] = info;
				}

				var worker = new ControlWorker(Workers.DownloadWorker, concurrency, true) { Argument = testurl };

				worker.AllProductsProcessed += new EventHandler(m_testWorker_AllProductsProcessed);
				var managerWorker = new ManagerWorker(worker);

				m_testWorkers.Add(testurl, managerWorker);
				managerWorker.BeginWork(new ProductInfo(infos, new WorkerCallback(m_proxytested)));
			}
		}

		private void m_testWorker_AllProductsProcessed(object sender, EventArgs e)
		{
			lock (m_huntlock) this.m_testWorkers.Remove((sender as ControlWorker).Argument as string);
		}

		public ProxyHunter(ProxyPool pool, System.IO.Stream cacheSteam, int maxCacheFailure, Text.Analyzing.IHtmlAnalyzer[] analyzers, int cacheUpdatingConcurrency)
		{
			this.m_maxCacheFailure = maxCacheFailure;
			this.m_proxyCache = new Dictionary<Proxy, int>();
			this.m_cacheSource = new List<ProxyHunterCacheSettings>();
			this.m_lastupdateRecord = new Dictionary<string, DateTime>();
			this.m_queuedTestUrls = new List<object[]>();
			this.m_updatelock = new object();
			// Stream layout, as SaveCache writes it: a count followed by that many proxy and
			// failure-count pairs, then, if bytes remain, a count followed by that many source URL
			// and time pairs. A null or empty stream starts an empty cache.
			if (cacheSteam != null && cacheSteam.Length != 0)
			{
				int count = cacheSteam.ReadInt32();

				while (count-- > 0)
				{
					this.m_proxyCache.Add(cacheSteam.ReadProxy(), cacheSteam.ReadInt32());
				}

				if (cacheSteam.Position != cacheSteam.Length)
				{
					count = cacheSteam.ReadInt32();
					while (count-- > 0)
					{
						this.m_lastupdateRecord.Add(cacheSteam.ReadString(true), cacheSteam.ReadDateTime());
					}
				}
			}

			if (pool != null)
			{
				this.m_pool = pool;
				ReadOnlyCollection<Proxy> proxies = m_pool.Proxys;
				foreach (var item in proxies)
				{
					// Pool proxies join with count 0 unless already cached; null entries are
					// skipped.
					if (item != null && !m_proxyCache.ContainsKey(item)) { m_proxyCache.Add(item, 0); }
				}
			}

			this.m_listingWorker = new ManagerWorker(
				new HtmlAnalyzingWorker(
					new HtmlAnalyzerCollection(analyzers),
					cacheUpdatingConcurrency,
					m_huntedCallback));

			this.m_testWorkers = new Dictionary<string, IWorker>();
			this.m_huntlock = new object();
		}

		public void SaveCache(System.IO.Stream cacheStream)
		{
			// Only the proxy section is written under the cache lock; the update record follows
			// unlocked.
			lock (m_proxyCache)
			{
				cacheStream.WriteInt32(this.m_proxyCache.Count);
				foreach (var item in this.m_proxyCache)
				{
					cacheStream.WriteProxy(item.Key);
					cacheStream.WriteInt32(item.Value);
				}
			}
			cacheStream.WriteInt32(this.m_lastupdateRecord.Count);
			foreach (var item in this.m_lastupdateRecord)
			{
				cacheStream.WriteString(item.Key);
				cacheStream.WriteDateTime(item.Value);
			}
		}
	}
}
