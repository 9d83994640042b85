using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Model
{
    /// <summary>
    /// Concurrency(동시 수행 갯수)를 제어할 수 있는 Worker
    /// </summary>
    public class ControlWorker : WorkerBase
    {
        /// <summary>
        /// 큐 층
        /// </summary>
        private List<ProductInfo> m_products;
        /// <summary>
        /// 다음 항목 위치
        /// </summary>
        private int m_idx;
        /// <summary>
        /// 처리되는 항목 수
        /// </summary>
        private int m_count;
        /// <summary>
        /// 완료시 수행할 Callback
        /// </summary>
        private WorkerCallback m_callback;
        /// <summary>
        /// Collection 형식을 지원하는가
        /// </summary>
        private bool m_colsupport;
        /// <summary>
        /// inner Worker
        /// </summary>
        private IWorker m_innerworker;
        /// <summary>
        /// Callback 동기화
        /// </summary>
        private object m_callbacklock;
        /// <summary>
        /// 동시 수행 갯수
        /// </summary>
        private int m_concurrency;
        /// <summary>
        /// 갱신 할 동시 수행 갯수
        /// </summary>
        private int m_newconcurrency;
        /// <summary>
        /// Collection 형식을 지원하는가?
        /// </summary>
        public bool SupportsCollection
        {
            get { return m_colsupport; }
        }
        /// <summary>
        /// 동시 수행 갯수
        /// </summary>
        public int Concurrency
        {
            get
            {
                return m_concurrency;
            }
            set
            {
                if (value < 1)
                {
                    // The new value is only staged here. It takes effect at the next DoWork, so
                    // jobs already queued or running keep the old limit until then. Values below 1
                    // are rejected.
                    throw new InvalidOperationException(Properties.Resources.Err_System_Threading_Model_WorkerException_InvalidConcurrency);
                }
                m_newconcurrency = value;
            }
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="innerWorker">inner Worker</param>
        /// <param name="concurrency">동시 수행 갯수</param>
        /// <param name="arrayAcceptable">Collection Type을 지원하는가?</param>
        public ControlWorker(IWorker innerWorker, int concurrency, bool arrayAcceptable)
            : this(String.Empty, innerWorker, concurrency, arrayAcceptable)
        {
        }
        /// <summary>
        /// 모든 항목 처리 후 발생 이벤트
        /// </summary>
        public event EventHandler AllProductsProcessed;
        public object Argument { get; set; }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="name">인스턴스명</param>
        /// <param name="innerWorker">inner Worker</param>
        /// <param name="concurrency">동시 수행 갯수</param>
        /// <param name="arrayAcceptable">Collection Type을 지원하는가?</param>
        public ControlWorker(string name, IWorker innerWorker, int concurrency, bool arrayAcceptable)
            : base(name) 
        {
            // A limit of 0 or less would never let any job start.
            if (concurrency < 1)
            {
                throw new ArgumentException(Properties.Resources.Err_System_Threading_Model_WorkerException_InvalidConcurrency);
            }
            m_concurrency = concurrency;
            m_colsupport = arrayAcceptable;
            m_products = new List<ProductInfo>();
            m_innerworker = innerWorker;
            m_callbacklock = new Object();

            //항목 처리 완료 시 수행할 Callback 
            m_callback = (info) =>
            {
                //상위 Product Callback을 호출한다.
                info.Callback();

                ProductInfo pinfo;
                // This runs after each job finishes. It either hands the freed slot to the next
                // queued item or releases it.
                lock (m_callbacklock)
                {
                    //항목 처리 완료에 따른 처리
                    if (m_count <= m_concurrency && m_idx < m_products.Count)
                    {
                        // The finished job's slot passes straight to the next queued item, so
                        // m_count does not change. The item also gets this callback, so the chain
                        // continues when it ends.
                        pinfo = m_products[m_idx++];
                        pinfo.PushCallback(m_callback);

                        m_innerworker.BeginWork(pinfo);

                        // Once the last queued item is taken, the list is emptied and the index
                        // reset, so the queue does not grow without bound.
                        if (m_idx != 0 && m_idx == m_products.Count)
                        {
                            m_products.Clear();
                            m_idx = 0;
                        }
                    }
                    else
                    {
                        // Nothing is waiting, so the slot is released.
                        m_count--;
                        //처리 중인 항목도 처리할 목록도 없으면 AllProductsProcessed 이벤트를 호출한다.
                        if (m_count == 0)
                        {
                            EventHandler handler = AllProductsProcessed;
                            if (handler != null)
                            {
                                handler(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// 작업 처리
        /// </summary>
        /// <param name="productInfo">정보 인스턴스</param>
        protected override void DoWork(ProductInfo productInfo)
        {
            //동시 수행 갯수 갱신
            if (m_newconcurrency > 0)
            {
                // The staged limit is applied here. Zero means no change is pending.
                m_concurrency = m_newconcurrency;
                m_newconcurrency = 0;
            }

            object prod = productInfo.Product;
            ICollection cprod = prod as ICollection;
            // With collection support off, or a product that is not an ICollection, the whole
            // product counts as one job.
            if (!m_colsupport || cprod == null)
            {
                //지원하지 않거나 Product가 Collection이 아니면
                //가능하면 처리, 아니면 처리 항목에 추가
                if (m_count < m_concurrency)
                {
                    m_count++;
                    productInfo.PushCallback(m_callback);
                    m_innerworker.BeginWork(productInfo);
                }
                else
                {
                    m_products.Add(productInfo);
                }
            }
            else
            {
                //동시 수행 가능한 수만큼 처리하고 나머지는 처리 항목에 추가한다.
                int acount = m_concurrency - m_count;
                // Each element takes its own slot. For example, with a limit of 4, 1 running and 5
                // elements, acount is 3: three elements start now and two are queued.
                if (acount >= cprod.Count)
                {
                    foreach (object p in cprod)
                    {
                        m_count++;

                        // Each element is wrapped in its own ProductInfo, built from the element
                        // and the original info.
                        ProductInfo pinfo = new ProductInfo(p, productInfo);
                        pinfo.PushCallback(m_callback);
                        m_innerworker.BeginWork(pinfo);
                    }
                }
                else if (acount > 0)
                {
                    foreach (object p in cprod)
                    {
                        if (acount-- > 0)
                        {
                            m_count++;
                            ProductInfo pinfo = new ProductInfo(p, productInfo);
                            pinfo.PushCallback(m_callback);
                            m_innerworker.BeginWork(pinfo);
                        }
                        else
                        {
                            //계산하기 복잡해서... 항목 추가시에 생성... ㅜ.ㅜ
                            m_products.Add(new ProductInfo(p, productInfo));
                        }
                    }
                }
                else
                {
                    //계산하기 복잡해서... 항목 추가시에 생성... ㅜ.ㅜ
                    foreach (object p in cprod)
                    {
                        // No slot is free, so every element waits in the queue.
                        m_products.Add(new ProductInfo(p, productInfo));
                    }
                }
            }

            // If earlier completions consumed the whole queue, it is compacted here as well.
            if (m_idx != 0 && m_idx == m_products.Count)
            {
                m_products.Clear();
                m_idx = 0;
            }
        }
        /// <summary>
        /// 작업 중지 처리
        /// </summary>
        /// <param name="callback">중지종료시 수행할 Callback</param>
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // Stopping drops every queued item; dropped items are never started. Running jobs
            // still release their slots as they end.
            m_idx = 0;

            m_products.Clear();
            m_innerworker.StopWork(callback);
        }
    }
}
