/*
 * WorkerBase runs starts and stops of a worker under one lock and keeps a stop flag, leaving the
 * real work to subclasses through DoWork and DoStop. HtmlAnalyzingWorker builds on it by chaining
 * a concurrent download stage and an analyzing action into an AssemblyLine. Each downloaded page
 * is analyzed, its output replaces the product, and any links the analyzer returns are fed back
 * into the same line as a new product with the same callback and argument.
 */
using System.Text;

namespace System.Threading.Model
{
    //WorkBase类实现线程安全， 如果自行实现新的Worker，请尽量通过继承WorkBase类来实现，
    //这样，免去了在实现过程中处理同步问题。
    public abstract class WorkerBase : IWorker
    {
        string m_name;
        object m_lock;
        /// <summary>
        /// StopWork sets this flag, and only the stop callback clears it; while it is set,
        /// BeginWork does nothing.
        /// </summary>
        bool m_stoptag;

        protected abstract void DoWork(ProductInfo productInfo);
        protected abstract void DoStop(WorkerStoppedCallback callback);

        protected WorkerBase(string name)
        {
            m_name = name;
            m_lock = new object();
        }

        public string Name { get { return m_name; } }

        public void BeginWork(ProductInfo productInfo)
        {
            lock (m_lock)
            {
                // Only products whose ProcessStatus is None are started. DoWork runs while the
                // lock is held, so a long DoWork delays StopWork.
                if (!m_stoptag && productInfo.ProcessStatus == ProductProcessStatusFlag.None)
                    DoWork(productInfo);
            }
        }

        public void StopWork(WorkerStoppedCallback callback)
        {
            lock (m_lock)
            {
                // A second StopWork made before the first stop completes is ignored, and its
                // callback is never passed on.
                if (!m_stoptag)
                {
                    m_stoptag = true;

                    // Added after the caller's handlers, so the flag is cleared once DoStop
                    // invokes the callback, and the worker can then start again.
                    callback += () =>
                        {
                            lock (m_lock)
                            {
                                m_stoptag = false;
                            }
                        };

                    // Called while m_lock is held. If DoStop invokes the callback synchronously on
                    // this thread, the lock is entered again, which Monitor allows for the same
                    // thread.
                    DoStop(callback);
                }
            }
        }
    }

    public class HtmlAnalyzingWorker : WorkerBase
    {
        System.Text.Analyzing.IHtmlAnalyzer m_analyzer;
        WorkerCallback m_callback;
        IWorker m_worker;

        public HtmlAnalyzingWorker(System.Text.Analyzing.IHtmlAnalyzer analyzer,
            int concurrency, WorkerCallback callback)
            : this(string.Empty, analyzer, concurrency, callback) { }
        public HtmlAnalyzingWorker(string name, System.Text.Analyzing.IHtmlAnalyzer analyzer,
            int concurrency, WorkerCallback callback)
            : base(name)
        {
            m_analyzer = analyzer;
            m_callback = callback;
            // A ControlWorker runs downloads at the given concurrency, and each finished download
            // then moves on to m_analyzingAction.
            var loadingWorker = new ControlWorker(Workers.DownloadWorker, concurrency, true);
            var analyzeWorker = new ActionWorker(m_analyzingAction, false);
            m_worker = new AssemblyLine(loadingWorker, analyzeWorker);
        }

        /// <summary>
        /// The second stage of the line: Product holds the DownloadInfo of the page that was
        /// fetched.
        /// </summary>
        void m_analyzingAction(ProductInfo pinfo)
        {
            //此时，下载已经完成了。
            var dinfo = pinfo.Product as Net.Download.DownloadInfo;
            // A failed download has nothing to analyse: it reaches the final callback with no output
            // and its error.
            if (dinfo.Status != Net.Download.DownloadState.Completed)
            {
                pinfo.Product = null;
                if (dinfo.Status == Net.Download.DownloadState.TimeoutOrStopped)
                    pinfo.SetTimeout();
                else
                    pinfo.SetError(dinfo._exp);
                return;
            }
            var html = dinfo.GetString();
            // If the analyzer accepts the page but Analyze returns null, Product stays the
            // DownloadInfo.
            if (m_analyzer.CanAnalyze(html))
            {
                var result = m_analyzer.Analyze(html);
                if (result != null)
                {
                    pinfo.Product = result.Output;
                    //继续分析每个链接
                    if (result.Links != null && result.Links.Length > 0)
                    {
                        var dinfos = new Net.Download.DownloadInfo[result.Links.Length];
                        for (int i = 0; i < dinfos.Length; i++)
                        {
                            var url = result.Links[i];
                            // Each link gets its own download with the parent's proxy, an
                            // in-memory buffer, and the same 4*1024 and 15000 arguments that
                            // Workers.DownloadWorker uses.
                            dinfos[i] = new Net.Download.DownloadInfo(url, dinfo.Proxy, new IO.MemoryStream(), 4 * 1024, 15000);
                        }
                        // All links go together as one product carrying the original callback and
                        // argument. This product goes straight into the assembly line, so this
                        // worker's stop flag is not checked for it.
                        var pinfo2 = new ProductInfo(dinfos, m_callback);
                        pinfo2.Argument = pinfo.Argument;
                        m_worker.BeginWork(pinfo2);
                    }
                }
            }
            else
                pinfo.Product = null;
            // Reached on every path of a finished download. Product is null when the analyzer rejects
            // the page.
            pinfo.Callback();
        }

        /// <summary>
        /// Hands the product to the assembly line; the base class has already checked the stop flag
        /// and the status under its lock.
        /// </summary>
        protected override void DoWork(ProductInfo productInfo)
        {
            m_worker.BeginWork(productInfo);
        }

        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // The callback passed down already includes the base class's step that clears the stop
            // flag.
            m_worker.StopWork(callback);
        }
    }
}
