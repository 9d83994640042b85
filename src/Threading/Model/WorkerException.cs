namespace System.Threading.Model
{
    /// <summary>
    /// 表示线程抛出的异常
    /// </summary>
    public class WorkerException : Exception
    {
        /// <summary>
        /// Exception that carries the worker which raised it.
        /// </summary>
        private IWorker m_worker;
        /// <summary>
        /// 获取抛出异常的线程
        /// </summary>
        public IWorker Worker { get { return m_worker; } }
        /// <summary>
        /// 创建 WorkerException
        /// </summary>
        /// <param name="message">报告异常的信息</param>
        /// <param name="worker">抛出异常的线程</param>
        public WorkerException(string message,IWorker worker) : base(message)
        {
            m_worker = worker;
        }
    }
}
