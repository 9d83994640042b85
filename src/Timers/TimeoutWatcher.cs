/*
 * One-shot timer: it starts disabled, fires once after timeout milliseconds, then stops itself and
 * runs the supplied action.
 */
using System;

namespace System.Timers
{
    public class TimeoutWatcher:System.Timers.Timer
    {
        System.Action m_timeoutAction;
        public TimeoutWatcher(Double timeout, System.Action timeoutAction)
            : base(timeout)
        {
            this.m_timeoutAction = timeoutAction;
            this.Enabled = false;
            this.AutoReset = false;
            this.Elapsed += new ElapsedEventHandler(OnElapsed);
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            this.Stop();
            m_timeoutAction();
        }
    }
}
