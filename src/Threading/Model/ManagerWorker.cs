using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Model
{
    /// <summary>
    /// 실제 Worker를 생성 및 관리해주는 Worker
    /// </summary>
    public class ManagerWorker : WorkerBase
    {
        /// <summary>
        /// Every product is handed on to this worker after it has been registered here. Stop
        /// requests reach it only after all in-process items have been asked to cancel.
        /// </summary>
        private IWorker m_innerWorker;
        /// <summary>
        /// 프로세스 중인 항목들 목록
        /// </summary>
        private HashSet<IAsyncInfo> m_productsInProcess;
        /// <summary>
        /// 프로세스 중인 항목을 제거시 동기화에 사용
        /// </summary>
        private object m_removelock;
        /// <summary>
        /// 처리된 항목 수
        /// </summary>
        private int m_productCount;
        /// <summary>
        /// 오류 항목 수
        /// </summary>
        private int m_errCount;
        /// <summary>
        /// 취소된 항목 수
        /// </summary>
        private int m_cancelledCount;
        /// <summary>
        /// 타임아웃 항목 수
        /// </summary>
        private int m_timeoutCount;
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="innerWorker">실제 Worker</param>
        public ManagerWorker(IWorker innerWorker)
            :this(String.Empty, innerWorker) { }
        /// <summary>
        /// 생성자
        /// </summary>  
        /// <param name="name">인스턴스명</param>
        /// <param name="innerWorker">실제 Worker</param>
        public ManagerWorker(string name, IWorker innerWorker)
            : base(name)
        {
            m_innerWorker = innerWorker;
            m_productsInProcess = new HashSet<IAsyncInfo>();
            m_removelock = new Object();
        }
        /// <summary>
        /// 항목을 제거
        /// </summary>
        /// <param name="pinfo">정보 인스턴스</param>
        private void removeProduct(ProductInfo pinfo)
        {
            // The same lock guards the cancel loop in DoStop and InProcessProductCount, so
            // finishing items are not removed while those run.
            lock (m_removelock)
            {
                // When the product is itself an IAsyncInfo, both it and its ProductInfo are in the
                // set. Both must be removed, or InProcessProductCount never returns to zero.
                IAsyncInfo ainfo = pinfo.Product as IAsyncInfo;

                //원본 목록에서 제거
                if (m_productsInProcess.Contains(pinfo))
                {
                    m_productsInProcess.Remove(pinfo);
                }

                //Inner Product를 가지고 있다면 해당 항목도 제거
                if (ainfo != null && m_productsInProcess.Contains(ainfo))
                {
                    m_productsInProcess.Remove(ainfo);
                }

                //상태정보 보정
                switch (pinfo.ProcessStatus)
                {
                    case ProductProcessStatusFlag.Cancelled:
                        m_cancelledCount++;
                        break;
                    case ProductProcessStatusFlag.Error:
                        m_errCount++;
                        break;
                }

                // Timeout is counted apart from the status, so one product can add to both the
                // timeout count and the error or cancelled count.
                if (pinfo.Timeout)
                {
                    m_timeoutCount++;
                }
            }

            //항목 처리 종료 Callback 호출
            pinfo.Callback();
        }
        /// <summary>
        /// 작업 처리
        /// </summary>
        /// <param name="productInfo">정보 인스턴스</param>
        protected override void DoWork(ProductInfo productInfo)
        {
            //처리 항목 추가
            m_productCount++;

            //처리 종료시 수행할 Callback 등록
            productInfo.PushCallback(removeProduct);

            //프로세스 처리 목록 추가
            lock (m_removelock)
            {
                m_productsInProcess.Add(productInfo);
                // An async product adds two set entries. One such product raises InProcessProductCount
                // by 2, not 1.
                IAsyncInfo ainfo = productInfo.Product as IAsyncInfo;
                if (ainfo != null)
                {
                    m_productsInProcess.Add(ainfo);
                }
            }

            //실제 Worker에 위임
            m_innerWorker.BeginWork(productInfo);
        }
        /// <summary>
        /// 작업 중지 처리
        /// </summary>
        /// <param name="callback">중지종료시 수행할 Callback</param>
        protected override void DoStop(WorkerStoppedCallback callback)
        {
            //수행 중인 목록에 Cancel을 요청한다.
            lock (m_removelock)
            {
                // Every entry is asked to cancel, the ProductInfo entries as well as the async
                // products.
                foreach (IAsyncInfo ainfo in m_productsInProcess)
                {
                    ainfo.Cancel();
                }
            }

            //실제 Worker에 위임
            m_innerWorker.StopWork(callback);
        }
        /// <summary>
        /// 프로세스 중인 항목 수
        /// </summary>
        public int InProcessProductCount
        {
            get
            {
                lock (m_removelock)
                {
                    return m_productsInProcess.Count;
                }
            }
        }
        /// <summary>
        /// 처리된 항목 수
        /// </summary>
        public int ProductCount
        {
            // This counts products accepted by DoWork, not products that have finished.
            get { return m_productCount; }
        }
        /// <summary>
        /// 오류가 난 항목 수
        /// </summary>
        public int ErrorProductCount
        {
            get { return m_errCount; }
        }
        /// <summary>
        /// 취소된 항목 수
        /// </summary>
        public int CancelledProductCount
        {
            get { return m_cancelledCount; }
        }
        /// <summary>
        /// 타임 아웃이 된 항목 수
        /// </summary>
        public int TimeoutProductCount
        {
            get { return m_timeoutCount; }
        }
    }
}
