using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Download;
using System.Net.NetworkInformation;
using System.Net.Proxy;
using System.Text;
using System.Text.Analyzing;
using System.Threading;
using Xunit;
using Proxy = System.Net.Proxy.Proxy;

namespace Tests
{
    public class NetTests
    {
        /// <summary>
        /// Bytes repeat 0 to 255, so any offset error in a resumed download shows up in the
        /// comparison.
        /// </summary>
        static readonly byte[] Data = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();

        static void ServeData(HttpListenerContext c)
        {
            var range = c.Request.Headers["Range"];
            if (range == null) { LocalHttpServer.Send(c, Data); return; }
            // Only the open-ended form "bytes=N-" is handled; a range with an end offset fails to
            // parse here.
            int from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
            // 206 tells the client the body starts at the requested offset rather than at zero.
            c.Response.StatusCode = 206;
            LocalHttpServer.Send(c, Data.Skip(from).ToArray());
        }

        [Fact]
        public void FetchAndTiming()
        {
            using (var server = new LocalHttpServer(c => LocalHttpServer.Send(c, Encoding.UTF8.GetBytes("héllo"))))
            {
                double time;
                Assert.Equal("héllo", DownloadEx.ReadAllText(server.Url, Encoding.UTF8, out time));
                Assert.True(time >= 0);
                // "héllo" is 6 bytes in UTF-8 because é takes two.
                Assert.Equal(6, DownloadEx.ReadAllBytes(server.Url).Length);
                Assert.True(NetworkStatistics.GetRouteTime(server.Url, 3, 0, 0.5) >= 0);
                Assert.True(NetworkInterfaceExtension.TotalBytesReceived >= 0);
                Assert.True(NetworkInterfaceExtension.TotalBytesSent >= 0);
            }
        }

        [Fact]
        public void BackgroundDownloadResumes()
        {
            using (var server = new LocalHttpServer(ServeData))
            {
                var stream = new MemoryStream();
                // The stream already holds the first 4000 bytes, so the download has to resume
                // from there and add only the remaining 6000.
                stream.Write(Data, 0, 4000);
                var info = new DownloadInfo(server.Url, null, stream, 1024, 5000);
                var done = new ManualResetEventSlim();
                int progress = 0;
                DownloadEx.BeginDownload(info, i => done.Set(), i => progress++);
                Assert.True(done.Wait(10000));
                Assert.Equal(DownloadState.Completed, info.Status);
                Assert.Equal(Data, stream.ToArray());
                Assert.Equal(10000, info.Length);
                Assert.Equal(1.0, info.Proportion);
                // The remaining 6000 bytes are expected to raise more than one progress call.
                Assert.True(progress > 1);

                var fresh = DownloadEx.BeginDownload(server.Url, new MemoryStream(), 0, false, null, 5000, i => { }, null);
                SpinWait.SpinUntil(() => fresh.Status == DownloadState.Completed, 10000);
                Assert.Equal(Data.Length, fresh.GetString().Length);
            }
            // This server ignores Range and sends the whole body; the 4000 bytes already present
            // must not be followed by a second full copy.
            using (var plain = new LocalHttpServer(c => LocalHttpServer.Send(c, Data)))
            {
                var part = new MemoryStream();
                part.Write(Data, 0, 4000);
                var ended = new ManualResetEventSlim();
                DownloadEx.BeginDownload(new DownloadInfo(plain.Url, null, part, 1024, 5000), i => ended.Set(), null);
                Assert.True(ended.Wait(10000));
                Assert.Equal(Data, part.ToArray());
            }
        }

        [Fact]
        public void StalledDownloadStopsAndReports()
        {
            using (var server = new LocalHttpServer(c =>
            {
                c.Response.ContentLength64 = Data.Length;
                c.Response.OutputStream.Write(Data, 0, 2048);
                c.Response.OutputStream.Flush();
                // The pause is longer than the 300 passed below, and the download is expected to
                // end as TimeoutOrStopped instead of waiting for the rest.
                Thread.Sleep(1500);
                c.Response.OutputStream.Write(Data, 2048, Data.Length - 2048);
            }))
            {
                var done = new ManualResetEventSlim();
                var info = DownloadEx.BeginDownload(server.Url, new MemoryStream(), 1024, false, null, 300, i => done.Set(), null);
                Assert.True(done.Wait(10000));
                Assert.Equal(DownloadState.TimeoutOrStopped, info.Status);
                // Reading the text of a download that did not complete throws.
                Assert.Throws<InvalidOperationException>(() => info.GetString());
            }
        }

        [Fact]
        public void DownloadWorkerFinishesAStoppedDownload()
        {
            using (var server = new LocalHttpServer(c => { c.Response.ContentLength64 = Data.Length; c.Response.OutputStream.Write(Data, 0, 2048); Thread.Sleep(1500); c.Response.OutputStream.Write(Data, 2048, Data.Length - 2048); }))
            {
                var done = new ManualResetEventSlim();
                var info = new DownloadInfo(server.Url, null, new MemoryStream(), 1024, 300);
                // A download that stops still runs the final callback, so the wait does not hang.
                System.Threading.Model.Workers.DownloadWorker.BeginWork(new System.Threading.Model.ProductInfo(info, p => done.Set()));
                Assert.True(done.Wait(10000));
                Assert.Equal(DownloadState.TimeoutOrStopped, info.Status);
            }
            using (var server = new LocalHttpServer(ServeData))
            {
                var done = new ManualResetEventSlim();
                object product = null;
                // Given only a URL, the worker creates a DownloadInfo backed by a MemoryStream as
                // the product.
                System.Threading.Model.Workers.DownloadWorker.BeginWork(new System.Threading.Model.ProductInfo(server.Url, p => { product = p.Product; done.Set(); }));
                Assert.True(done.Wait(10000));
                Assert.Equal(Data, ((MemoryStream)((DownloadInfo)product).Stream).ToArray());
            }
        }

        [Fact]
        public void ProxyValueAndBinaryForm()
        {
            var p = new Proxy("127.0.0.1", 8080);
            // The same proxy address is returned whatever the destination.
            Assert.Equal(new Uri("http://127.0.0.1:8080/"), ((IWebProxy)p).GetProxy(new Uri("http://example.org/")));
            // Proxies compare by address, so the host-and-port and the URL-string constructors
            // give equal values.
            Assert.Equal(p, new Proxy("http://127.0.0.1:8080"));
            var ms = new MemoryStream();
            ms.WriteProxys(new[] { p, new Proxy(new Uri("http://10.1.2.3:3128")) });
            ms.SeekToBegin();
            Assert.Equal(new[] { "http://127.0.0.1:8080/", "http://10.1.2.3:3128/" }, ms.ReadProxys().Select(x => x.ToString()));
        }

        [Fact]
        public void PoolReportedSavedReloadedAndPicked()
        {
            var pool = new ProxyPool();
            var fast = new Proxy("127.0.0.1", 1);
            var slow = new Proxy("127.0.0.2", 2);
            int reported = 0;
            pool.ItemReported += (s, e) => reported++;
            for (int i = 0; i < 6; i++) pool.Report(fast, "a.org", 3001, 2, 0.9);
            pool.Report(slow, "a.org", 10, 100, 0.5);
            pool.Report(null, "a.org", 10, 100, 1);
            new ProxyPool().Report(fast, "a.org", 10, 0, 1);
            Assert.Equal(3, pool.Count);
            // 6 + 1 + 1 reports raise the event; the report to the other pool does not count here.
            Assert.Equal(8, reported);
            var stat = pool.First(x => x.ProxyUri == fast.Address);
            // 1500.5 is 3001 / 2 from the fast proxy's reports.
            Assert.Equal(1500.5, stat.GeneralStatistic.RecentSpeed);
            Assert.Equal(0.9, stat.HostSpecifiedStatistic["a.org"].Reliability, 6);
            // Six reports with 2 each give a total of 12.
            Assert.Equal(6, stat.HostSpecifiedStatistic["a.org"].TotalTime / 2);
            // An unknown proxy returns false; a known proxy on a new host returns true and gets a
            // fresh host entry with variance 0.
            Assert.False(pool.ReportFailure(new Proxy("127.0.0.9", 9), "a.org"));
            Assert.True(pool.ReportFailure(slow, "b.net"));
            Assert.True(pool.ReportFailure(null, "a.org"));
            Assert.Equal(0, pool.First(x => x.ProxyUri == slow.Address).HostSpecifiedStatistic["b.net"].Variance);
            Assert.Equal(fast, pool.Pick("a.org"));

            var ms = new MemoryStream();
            ms.WriteProxyPool(pool);
            ms.SeekToBegin();
            var back = ms.ReadProxyPool();
            // Three entries in memory but two after the reload: the one reported with a null proxy
            // is not carried through the save.
            Assert.Equal(2, back.Count);
            Assert.Equal(fast, back.Pick("a.org"));
            ms = new MemoryStream();
            ms.WriteProxyPool(back);
            ms.SeekToBegin();
            // A reloaded pool saves and reloads to the same count.
            Assert.Equal(2, ms.ReadProxyPool().Count);
            Assert.NotNull(new ProxyHunter(pool, null, 2, new IHtmlAnalyzer[0], 1));
        }

        [Fact]
        public void StalePoolItemsAreLeftOutOfTheSave()
        {
            var pool = new ProxyPool();
            pool.Report(new Proxy("127.0.0.1", 1), "a.org", 10, 5, 1);
            var old = NetworkSpeedStatistic.ValidSpeedHistoryTime;
            try
            {
                // Static value shared by every test; restored in finally so the other tests keep
                // the normal history window.
                NetworkSpeedStatistic.ValidSpeedHistoryTime = -1;
                var ms = new MemoryStream();
                ms.WriteProxyPool(pool);
                // The sentinel shows ReadProxyPool consumes exactly what WriteProxyPool wrote,
                // even when every item is dropped as stale.
                ms.WriteInt32(77);
                ms.SeekToBegin();
                Assert.Equal(0, ms.ReadProxyPool().Count);
                Assert.Equal(77, ms.ReadInt32());
            }
            finally
            {
                NetworkSpeedStatistic.ValidSpeedHistoryTime = old;
            }
        }

        class ListingAnalyzer : IHtmlAnalyzer
        {
            public bool CanAnalyze(string text) { return text.StartsWith("proxies"); }
            public HtmlAnalyzingResult Analyze(string text)
            {
                // Listing format: a "proxies" line, then one "host:port" per line.
                var proxies = text.Split('\n').Skip(1).Select(l => l.Split(':')).Select(p => new Proxy(p[0], int.Parse(p[1]))).ToArray();
                return new HtmlAnalyzingResult(null, proxies);
            }
        }

        [Fact]
        public void HuntCapturesAndTestsProxiesFromAListing()
        {
            using (var good = new LocalProxy("target page"))
            {
                // A port nothing listens on, so the second listed proxy fails its test.
                int dead = LocalHttpServer.FreePort();
                using (var listing = new LocalHttpServer(c => { if (c.Request.Url.AbsolutePath.EndsWith("missing")) c.Response.StatusCode = 404; LocalHttpServer.Send(c, Encoding.UTF8.GetBytes("proxies\n127.0.0.1:" + good.Port + "\n127.0.0.1:" + dead)); }))
                {
                    var pool = new ProxyPool();
                    var hunter = new ProxyHunter(pool, null, 1, new IHtmlAnalyzer[] { new ListingAnalyzer() }, 1);
                    var tested = new System.Collections.Concurrent.ConcurrentBag<ProxyHunterEventArgs>();
                    var captured = new System.Collections.Concurrent.ConcurrentBag<ProxyHunterEventArgs>();
                    var bothTested = new CountdownEvent(2);
                    hunter.ProxyTested += (s, e) => { tested.Add(e); bothTested.Signal(); };
                    hunter.ProxyCaptured += (s, e) => captured.Add(e);
                    hunter.AddCacheSource(listing.Url, Encoding.UTF8, 1);
                    // With nothing cached yet, this tests nothing and leaves the address free.
                    hunter.Hunt("http://target.test/page", 2, false, null);
                    // Two ProxyTested signals are awaited below, one for each listed proxy.
                    hunter.Hunt("http://target.test/page", 2, true, null);
                    Assert.True(bothTested.Wait(20000));
                    // The working proxy receives the absolute target URI in the request line.
                    Assert.Equal("GET http://target.test/page HTTP/1.1", good.LastRequestLine);
                    Assert.Equal(good.Port, captured.Single().Proxy.Address.Port);
                    Assert.Equal("Completed", tested.Single(e => e.Proxy.Address.Port == good.Port).Message);
                    Assert.NotEqual("Completed", tested.Single(e => e.Proxy.Address.Port == dead).Message);
                    // Only the proxy that passed its test enters the pool.
                    Assert.Equal(1, pool.Count);
                    SpinWait.SpinUntil(() => !hunter.IsUpdatingCache, 5000);
                    Assert.False(hunter.IsUpdatingCache);
                    var cache = new MemoryStream();
                    hunter.SaveCache(cache);
                    cache.SeekToBegin();
                    // A hunter rebuilt from the saved cache with a null pool still tests both
                    // cached proxies.
                    var reloaded = new ProxyHunter(null, cache, 1, new IHtmlAnalyzer[0], 1);
                    var again = new CountdownEvent(2);
                    reloaded.ProxyTested += (s, e) => again.Signal();
                    reloaded.Hunt("http://target.test/other", 2, false, null);
                    Assert.True(again.Wait(20000));
                    // A listing that cannot be fetched still ends the update.
                    reloaded.AddCacheSource(listing.Url + "missing", Encoding.UTF8, 1);
                    Assert.True(reloaded.UpdateCache("http://target.test/other", null, 2));
                    Assert.True(SpinWait.SpinUntil(() => !reloaded.IsUpdatingCache, 10000));
                }
            }
        }
    }
}
