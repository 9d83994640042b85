/*
 * Tracks one product through a chain of worker callbacks, keeping a stack of callbacks, a status,
 * an exception, a timeout flag and a final callback. The first constructor puts checkCompleted at
 * the bottom of the stack. It therefore runs after all later-pushed callbacks have been popped by
 * Callback, marks the product Completed if still unset, and calls the final callback. Cancel,
 * SetError and SetTimeout change the status under m_statuslock, and only from the default status.
 * Error and timeout also drain every remaining callback through Fallback.
 */
using System.Collections.Generic;
namespace System.Threading.Model
{
    public class ProductInfo : IAsyncInfo
    {
        private IProductOutput m_output;
        /// <summary>
        /// Last in, first out: PushCallback puts a callback on top, so the latest one runs next and
        /// checkCompleted, pushed first, runs last.
        /// </summary>
        private Stack<WorkerCallback> m_callbacks;
        private ProductProcessStatusFlag m_status;
        /// <summary>
        /// One lock per instance; the copying constructor makes a new lock instead of sharing the
        /// source's.
        /// </summary>
        private object m_statuslock;
        private Exception m_exception;
        private bool m_timeout;
        private WorkerCallback m_finalcallback;

        public ProductInfo(object product, WorkerCallback callback)
        {
            Product = product;
            m_callbacks = new Stack<WorkerCallback>();
            m_finalcallback = callback;
            // Pushed before any other callback so it sits at the bottom of the stack.
            m_callbacks.Push(new WorkerCallback(checkCompleted));
            m_statuslock = new object();
        }
        public ProductInfo(object product,ProductInfo info)
        {
            Product = product;
            m_finalcallback = info.m_finalcallback;
            m_callbacks = new Stack<WorkerCallback>(); 
            // Stack.ToArray lists items top first. Pushing from the last index back to 0 rebuilds
            // the same order: top→bottom [C,B,check] becomes array [C,B,check], pushed as check,
            // B, C, so C is on top again.
            WorkerCallback[] callbacks = info.m_callbacks.ToArray();
            for (int i = callbacks.Length-1; i >-1; --i)
            {
                m_callbacks.Push(callbacks[i]);
            }
            m_output = info.m_output;
            Argument = info.Argument;
            m_exception = info.m_exception;
            m_status = info.m_status;
            m_timeout = info.m_timeout;
            m_statuslock = new object();
        }
        /// <summary>
        /// 获取生产的对象,默认为 null
        /// </summary>
        public object Product
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或是设置与生产对象相关联的参数,默认为 null
        /// </summary>
        public object Argument
        {
            get;
            set;
        }
        /// <summary>
        /// 调用下一个回调
        /// </summary>
        public void Callback()
        {
            // Throws InvalidOperationException if the stack is empty, so each pushed callback can
            // be invoked at most once; after an error or timeout drained it, a worker still
            // finishing finds nothing left to call.
            if (m_callbacks.Count == 0 && m_status == ProductProcessStatusFlag.Error) return;
            WorkerCallback callback = m_callbacks.Pop();
            // A null entry is still popped but not invoked.
            if (callback != null)
                callback(this);
        }
        internal void PushCallback(WorkerCallback callback)
        {
            m_callbacks.Push(callback);
        }

        public bool Timeout
        {
            get 
            {
                bool locktaken = false;
                try
                {
                    Monitor.Enter(m_statuslock, ref locktaken);
                    return m_timeout;
                }
                finally
                {
                    if (locktaken)
                        Monitor.Exit(m_statuslock);
                }
            }
        }
        /// <summary>
        /// Pops and invokes every remaining callback, ending with checkCompleted, which calls the
        /// final callback with the status already set to Error. It runs inside the caller's lock;
        /// Monitor is reentrant, so checkCompleted can take the same lock on this thread.
        /// </summary>
        private void Fallback()
        {
            while (m_callbacks.Count != 0)
                this.Callback();
        }
        public void SetTimeout()
        {
            bool locktaken = false;
            try
            {
                Monitor.Enter(m_statuslock, ref locktaken);
                // A product already settled keeps its status.
                if (m_status != default(ProductProcessStatusFlag)) return;
                // The timeout flag and the Error status are set before Fallback, so callbacks
                // drained there already see the error state.
                m_timeout = true;
                m_status = ProductProcessStatusFlag.Error;
                Fallback();
            }
            finally
            {
                if (locktaken)
                    Monitor.Exit(m_statuslock);
            }
        }
        /// <summary>
        /// Works on its pinfo argument rather than on this, so a delegate copied into another
        /// ProductInfo by the second constructor acts on whichever instance invokes it.
        /// </summary>
        private void checkCompleted(ProductInfo pinfo)
        {
            bool locktaken = false;
            try
            {
                Monitor.Enter(pinfo.m_statuslock, ref locktaken);

                // An earlier Error or Cancelled status is kept, but the final callback still runs
                // in every case, while the lock is held.
                if (pinfo.m_status == default(ProductProcessStatusFlag))
                    pinfo.m_status = ProductProcessStatusFlag.Completed;
                pinfo.m_finalcallback(pinfo);
            }
            finally
            {
                if (locktaken)
                    Monitor.Exit(pinfo.m_statuslock);
            }
        }
        /// <summary>
        /// Moves an unset status to Cancelled without draining callbacks. Completed throws, and an
        /// Error or Cancelled status is left unchanged.
        /// </summary>
        public void Cancel()
        {
            bool locktaken = false;
            try
            {
                Monitor.Enter(m_statuslock, ref locktaken);
                if (m_status == default(ProductProcessStatusFlag))
                    m_status = ProductProcessStatusFlag.Cancelled;
                else if (m_status == ProductProcessStatusFlag.Completed)
                    throw new InvalidOperationException(string.Format(Properties.Resources.Err_System_Threading_Model_InvalidOperation_StatusConfliction, ProductProcessStatusFlag.Cancelled, m_status));
            }
            finally
            {
                if (locktaken)
                    Monitor.Exit(m_statuslock);
            }
        }
        public void SetError(Exception exception)
        {
            bool locktaken = false;
            try
            {
                Monitor.Enter(m_statuslock, ref locktaken);
                if (m_status == default(ProductProcessStatusFlag))
                {
                    // The exception is stored only on the first transition. A later SetError on an
                    // Error or Cancelled product keeps the first exception and status.
                    this.m_exception = exception;
                    m_status = ProductProcessStatusFlag.Error;
                    Fallback();
                }
                else if (m_status == ProductProcessStatusFlag.Completed)
                    throw new InvalidOperationException(string.Format(Properties.Resources.Err_System_Threading_Model_InvalidOperation_StatusConfliction, ProductProcessStatusFlag.Error, m_status));
            }
            finally
            {
                if (locktaken)
                    Monitor.Exit(m_statuslock);
            }
        }
        /// <summary>
        /// Read without taking m_statuslock.
        /// </summary>
        public Exception Exception { get { return m_exception; } }
        public ProductProcessStatusFlag ProcessStatus
        {
            get 
            {
                bool locktaken = false;
                try
                {
                    Monitor.Enter(m_statuslock, ref locktaken);
                    return m_status;
                }
                finally
                {
                    if (locktaken)
                        Monitor.Exit(m_statuslock);
                }
            }
           
        }
    }
}
