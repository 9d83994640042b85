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
        /// 처리 항목을 시작하는 중인가
        /// </summary>
        private bool m_starting;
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

                // This runs after each job finishes. It releases the slot, then the freed slot goes to
                // the next queued item.
                lock (m_callbacklock)
                {
                    m_count--;
                    StartQueued();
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

            ICollection collection = productInfo.Product as ICollection;
            lock (m_callbacklock)
            {
                // With collection support off, or a product that is not an ICollection, the whole
                // product counts as one job. Otherwise each element takes its own slot, wrapped in
                // its own ProductInfo, built from the element and the original info.
                if (!m_colsupport || collection == null)
                {
                    m_products.Add(productInfo);
                }
                else
                {
                    foreach (object element in collection)
                    {
                        m_products.Add(new ProductInfo(element, productInfo));
                    }
                }
                //동시 수행 가능한 수만큼 처리하고 나머지는 처리 항목에 남긴다.
                StartQueued();
            }
        }
        /// <summary>
        /// 처리 항목을 동시 수행 갯수만큼 처리한다. m_callbacklock 안에서 호출된다.
        /// </summary>
        private void StartQueued()
        {
            // A job that ends inside BeginWork comes back here on the same thread; the loop below
            // then goes on with the slot it freed.
            if (m_starting)
            {
                return;
            }
            m_starting = true;
            try
            {
                while (m_count < m_concurrency && m_idx < m_products.Count)
                {
                    // Each started item gets this callback, so the chain continues when it ends.
                    ProductInfo pinfo = m_products[m_idx++];
                    m_count++;
                    pinfo.PushCallback(m_callback);
                    m_innerworker.BeginWork(pinfo);
                }
            }
            finally
            {
                m_starting = false;
            }

            // Once the last queued item is taken, the list is emptied and the index reset, so the
            // queue does not grow without bound.
            if (m_idx == m_products.Count)
            {
                m_products.Clear();
                m_idx = 0;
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
        /// <summary>
        /// 작업 중지 처리
        /// </summary>
        /// <param name="callback">중지종료시 수행할 Callback</param>
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // Stopping drops every queued item; dropped items are never started. Running jobs
            // still release their slots as they end.
            lock (m_callbacklock)
            {
                m_idx = 0;
                m_products.Clear();
            }
            m_innerworker.StopWork(callback);
        }
    }
}
