/*
 * Counts jobs handed to a worker action and reports a pending stop once none remain. DoWork hooks
 * ProductCallback onto each job and raises the count. ProductCallback lowers it, and DoStop stores
 * the stop callback; whichever sees the count at zero takes the callback and runs it.
 */
namespace System.Threading.Model
{
    public class ActionWorker : WorkerBase
    {
        WorkerAction m_action;
        bool m_isasync;

        public ActionWorker(string name, WorkerAction action, bool async)
            : base(name)
        {
            m_action = action;
            m_isasync = async;
        }

        public ActionWorker(WorkerAction action, bool async)
            : this(string.Empty, action, async)
        {
        }

        /// <summary>
        /// Jobs started but not yet reported through ProductCallback; it must not drop below zero.
        /// </summary>
        int m_count;
        WorkerStoppedCallback m_stopcallback;
        object callbacklock = new object();
        private void ProductCallback(ProductInfo info)
        {
            lock (callbacklock)
            {
                info.Callback();
                Interlocked.Decrement(ref m_count);
                if (m_count == 0 && m_stopcallback != null)
                {
                    // Exchange hands the callback to one caller only, so the stop is reported once
                    // even if DoStop races with this path.
                    Interlocked.Exchange(ref m_stopcallback, null)?.Invoke();
                }
                else if (m_count < 0)
                {
                    throw new WorkerException(Properties.Resources.Err_System_Threading_Model_WorkerException_Unexpected, this);
                }
            }
        }

        protected override void DoStop(WorkerStoppedCallback callback)
        {
            // The callback is stored first, so a job still running reports the stop from
            // ProductCallback; whoever takes it back reports it, once.
            Interlocked.Exchange(ref m_stopcallback, callback);
            if (m_count == 0)
                Interlocked.Exchange(ref m_stopcallback, null)?.Invoke();
        }

        protected override void DoWork(ProductInfo productInfo)
        {
            productInfo.PushCallback(ProductCallback);
            // The count is raised before the action runs, so it already covers this job when the
            // job's ProductCallback lowers it.
            Interlocked.Increment(ref m_count);
            if (m_isasync)
            {
                // BeginInvoke runs the action on a thread-pool thread and returns at once; DoWork
                // does not wait for it.
                m_action.BeginInvoke(productInfo, null, null);
            }
            else
            {
                m_action(productInfo);
            }
        }
    }
}
