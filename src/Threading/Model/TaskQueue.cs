/*
 * Chains workers into a pipeline: AssemblyLine wraps each worker in a LinkWorker that knows the
 * next link, and starts work at the first link. Each link pushes a callback onto the product info
 * before starting its worker. When the worker runs that callback, the product moves on to the next
 * link, or at the last link info.Callback() is called. Stopping a link stops its own worker and
 * then the next link. AssemblyLine counts the stop notifications and reports to its caller once.
 */
namespace System.Threading.Model
{
    /// <summary>
    /// 链条式工作单元
    /// </summary>
    public class LinkWorker : WorkerBase
    {
        /// <summary>
        /// 所属组织
        /// </summary>
        IWorker m_this;
        /// <summary>
        /// 下一个链接工作单元
        /// </summary>
        LinkWorker m_next;
        WorkerCallback m_callback;
        public LinkWorker(IWorker thisWorker, LinkWorker nextLink) : this(string.Empty, thisWorker, nextLink) { }
        public LinkWorker(string name, IWorker thisWorker, LinkWorker nextLink) : base(name)
        {
            m_this = thisWorker;
            m_next = nextLink;
            // The closure captures nextLink, so the last link (nextLink null) ends the chain by
            // calling the product's own callback.
            m_callback = (info) =>
                {
                    if (nextLink == null) info.Callback();
                    else nextLink.BeginWork(info);
                };
        }
        protected override void DoWork(ProductInfo productInfo)
        {
            // The callback is pushed before the worker starts, so it is already on the product
            // info when the worker can complete.
            productInfo.PushCallback(m_callback);
            m_this.BeginWork(productInfo);//此处启动
        }
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            //此处就是停止第一个工作
            m_this.StopWork(callback);
            if (m_next != null)
                m_next.StopWork(callback);
            return;
        }
    }

    /// <summary>
    /// 流水线，包装的一组链式工作
    /// 启动时，从正向方向启动工作
    /// </summary>
    public class AssemblyLine : WorkerBase
    {
        object m_stopcallbacklock = new object();
        WorkerStoppedCallback m_stopwrapcallback;
        WorkerStoppedCallback m_stopcallback;
        int m_stopcount;

        LinkWorker[] m_links;
        public AssemblyLine(params IWorker[] workers) : this(string.Empty, workers) { }
        public AssemblyLine(string name, params IWorker[] workers) : base(name)
        {
            int count, i;
            //创建链接处理去
            count = workers.Length;
            m_links = new LinkWorker[count];
            // Links are built from the last worker backwards, so each successor exists when its
            // predecessor is made; three workers give link 2 (next null), link 1 (next 2), then
            // link 0 (next 1).
            i = count - 1;
            m_links[i] = new LinkWorker(string.Empty, workers[i], null);//使用倒序创建
            i--;
            for (; i >= 0; i--)
                m_links[i] = new LinkWorker(string.Empty, workers[i], m_links[i + 1]);

            m_stopwrapcallback = () =>
                {
                    lock (m_stopcallbacklock) //为了保证线程安全，仅使用缓存中最后一个请求
                    {
                        // The caller's callback fires only after the wrapper has been called once
                        // for each link; the count and callback are then reset for the next stop.
                        m_stopcount++;
                        if (m_stopcount == m_links.Length && m_stopcallback != null)
                        {
                            m_stopcallback();
                            m_stopcallback = null;
                            m_stopcount = 0;
                        }
                    }
                };
        }
        protected override void DoWork(ProductInfo productInfo)
        {
            m_links[0].BeginWork(productInfo);
        }
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // Stored for the wrapper; stopping the first link spreads the stop down the whole
            // chain.
            m_stopcallback = callback;
            m_links[0].StopWork(m_stopwrapcallback);
        }

    }
}
