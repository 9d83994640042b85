/*
 * Base for input elements whose updates are serialized under one lock per part. Update measures
 * the time and position change since the last accepted event, then lets the subclass judge
 * continuity and act on the event. It records the new timestamp and position only if that act was
 * accepted; Reset takes the same lock.
 */
using System;
using System.Drawing;

namespace System.Windows.Input
{
    using Point = System.Drawing.Point;

    public abstract class InputPart
    {
        UInt32 _actiontime;
        Point _pos;
        InputPartType _type;
        object _asyncLock;

        protected InputPart(InputPartType type)
        {
            this._type = type;
            this.Enabled = true;
            this._asyncLock = new object();
        }

        public UInt32 TimeStamp
        {
            get
            {
                return _actiontime;
            }
        }

        public InputPartType Type
        {
            get
            {
                return _type;
            }
        }

        public Point Position
        {
            get { return _pos; }
        }

        public bool Enabled
        {
            get;
            set;
        }

        internal bool ImmediateSubmit
        {
            get;
            set;
        }

        public object AsyncLock { get { return _asyncLock; } }

        public Boolean Update(UInt32 timeStamp, Point position, Int32 data1, Object data2)
        {
            if (Enabled)
            {
                lock (_asyncLock)
                {
                    // The time difference is unsigned, so a timestamp earlier than the stored one
                    // wraps to a very large span; before any accepted event the stored time and
                    // position are zero.
                    bool cont = IsContinuous(timeStamp - _actiontime, position.X - _pos.X, position.Y - _pos.Y, data1, data2);
                    bool valid = InnerAct(timeStamp, position, cont, data1, data2);
                    if (valid)
                    {
                        _actiontime = timeStamp;
                        _pos = position;
                    }
                    return valid;
                }
            }
            // A disabled part ignores the event and keeps its state.
            return false;
        }

        public abstract Byte GetStatusCode();
        protected abstract Boolean InnerAct(UInt32 timeStamp, Point position, Boolean isContinuous, Int32 data1, Object data2);
        protected abstract Boolean IsContinuous(UInt32 timeSpan, Int32 hSpan, Int32 vSpan, Int32 data1, Object data2);
        protected abstract void InnerReset();
        public void Reset()
        {
            lock (_asyncLock)
            {
                InnerReset();
            }
        }
    }
}
