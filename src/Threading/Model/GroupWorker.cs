namespace System.Threading.Model
{
    /// <summary>
    /// 하나의 Product를 두개 이상의 Worker에서 처리
    /// </summary>
    public class GroupWorker : WorkerBase
    {
        private IWorker[] m_workers;
        private WorkerSelection m_selection;
        /// <summary>
        /// 작업 중지가 완료됐을 때 호출할 Callback
        /// 2개 이상의 Worker
        /// </summary>
        private WorkerStoppedCallback m_stopworkcallback;
        /// <summary>
        /// 작업 중지가 완료된 Worker 수
        /// </summary>
        private int m_stopcount;
        /// <summary>
        /// 작업 중지 Callback 동기화
        /// </summary>
        private object m_stopcallbacklock;
        /// <summary>
        /// 작업 중지가 완료된 Worker 처리
        /// </summary>
        private void OnWorkerStopped()
        {
            lock (m_stopcallbacklock)
            {
                m_stopcount++;

                // The caller's callback runs only after every inner worker has reported stopped.
                // The count and the callback are reset so that the next stop starts fresh and a
                // late extra report does not call it again.
                if (m_stopcount == m_workers.Length && m_stopworkcallback != null)
                {
                    m_stopcount = 0;
                    m_stopworkcallback();
                    m_stopworkcallback = null;
                }
            }
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="selection">대상 선택자</param>
        /// <param name="workers">Worker</param>
        public GroupWorker(WorkerSelection selection, params IWorker[] workers)
            : this(String.Empty, selection, workers) { }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="name">인스턴스명</param>
        /// <param name="selection">대상 선택자</param>
        /// <param name="workers">Worker</param>
        public GroupWorker(string name, WorkerSelection selection, params IWorker[] workers)
            : base(name)
        { 
            m_workers = workers;
            m_selection = selection;
            m_stopcallbacklock = new Object();
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="workers">Worker</param>
        public GroupWorker(params IWorker[] workers) : this (String.Empty, (WorkerSelection)null, workers) { }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="name">인스턴스명</param>
        /// <param name="workers">Worker</param>
        public GroupWorker(string name, params IWorker[] workers) : this(name, (WorkerSelection)null, workers) { }
        /// <summary>
        /// 작업 처리
        /// </summary>
        /// <param name="productInfo">정보 인스턴스</param>
        protected override void DoWork(ProductInfo productInfo)
        {
            if (m_selection == null)
            {
                //모든 Worker에 대상 처리를 요청한다.
                for (int i = 1; i < m_workers.Length; i++)
                {
                    // Workers after the first get a new ProductInfo built from the same product
                    // object. Those copies are started before the original.
                    m_workers[i].BeginWork(new ProductInfo(productInfo.Product, productInfo));
                }
                // Only the first worker receives the original ProductInfo.
                m_workers[0].BeginWork(productInfo);
            }
            else
            {
                //대상 선택자에 따른 index를 가져온다.
                //index가 없다면 예외
                int[] indexes = m_selection(productInfo.Product);
                // The selector must return at least one index. Each index must be within
                // m_workers, and a repeated index sends the product to that worker again.
                if (indexes == null || indexes.Length == 0)
                {
                    throw new WorkerException(Properties.Resources.Err_System_Threading_Model_WorkerException_SelectionReturnsBlankIndexArray, this);
                }
                //index가 하나 이상이면 해당 index에 해당하는 Worker 처리
                if (indexes.Length > 1)
                {
                    for (int i = 1; i < indexes.Length; i++)
                    {
                        m_workers[indexes[i]].BeginWork(new ProductInfo(productInfo.Product, productInfo));
                    }
                }
                // The first selected worker receives the original ProductInfo, after all the
                // copies.
                m_workers[indexes[0]].BeginWork(productInfo);
            }
        }
        /// <summary>
        /// 작업 중지 처리
        /// </summary>
        /// <param name="callback">중지 종료시 수행할 Callback</param>
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // The callback is stored before any worker is stopped, so a worker that reports at
            // once still finds it.
            m_stopworkcallback = callback;
            //모든 Worker에 대한 작업 중지 처리
            for (int i = 0; i < m_workers.Length; i++)
            {
                // Each worker reports through OnWorkerStopped, which counts the reports, rather than
                // calling the caller's callback directly.
                m_workers[i].StopWork(new WorkerStoppedCallback(OnWorkerStopped));
            }
        }
    }
}
