/*
 * Turns raw press and release events for one button into click-sequence states. InputPart.Update
 * reports whether an event falls within ClickSpeed and ClickSize of the last accepted one, and
 * InnerAct uses that to move between Down, Click, DoubleDown and the rest while counting the level
 * up to MaxClick. Reading Status while released drops it to Nothing once the click window has
 * passed, so ToString and GetStatusCode can change the stored status.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Input
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;

    public class InputButton : InputPart
    {
        Int32 _clickLevel;
        ButtonStatus _status;

        /// <summary>
        /// MaxClick stays 0 here, so a quick press never raises the level: every press is a plain
        /// Down and every quick release is a Click.
        /// </summary>
        public InputButton()
            : base(InputPartType.Button)
        {
            this.ClickSpeed = SystemInformation.DoubleClickTime;
            this.ClickSize = SystemInformation.DoubleClickSize;
        }

        public InputButton(Double clickSpeed, Size clickSize, Int32 maxClick)
            : base(InputPartType.Button)
        {
            this.ClickSpeed = clickSpeed;
            this.ClickSize = clickSize;
            this.MaxClick = maxClick;
        }

        public Int32 ClickLevel
        {
            get { return _clickLevel; }
        }

        public Int32 MaxClick
        {
            get;
            set;
        }

        public Double ClickSpeed
        {
            get;
            set;
        }

        public Size ClickSize
        {
            get;
            set;
        }

        public bool IsPressed
        {
            get;
            set;
        }

        public ButtonStatus Status
        {
            get
            {
                if (!IsPressed)
                {
                    // Only elapsed time is tested here, with zero spans. The subtraction from
                    // Environment.TickCount is meaningful only if the timestamps given to Update
                    // use that clock.
                    if (!this.IsContinuous((UInt32)((UInt32)(Environment.TickCount - (Int32)this.TimeStamp) * 0.6f), 0, 0, 0, 0))
                    {
                        _status = ButtonStatus.Nothing;
                    }
                }
                return _status;
            }
            set
            {
                _status = value;

            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new StringBuilder(150);
            sb.AppendFormat("Type : {0}; \r\n", Type);
            sb.AppendFormat("Enabled : {0}; \r\n", this.Enabled);
            sb.AppendFormat("ImmediateSubmit : {0}; \r\n", this.ImmediateSubmit);
            sb.AppendFormat("ClickSpeed : {0}; \r\n", this.ClickSpeed);
            sb.AppendFormat("ClickSize : {0}; \r\n", this.ClickSize);
            sb.AppendFormat("MaxClick : {0}; \r\n", this.MaxClick);
            sb.AppendLine();
            sb.AppendFormat("Status : {0}; \r\n", this.Status);
            sb.AppendFormat("IsDown : {0}; \r\n", this.IsPressed);
            sb.AppendFormat("ClickLevel : {0}; \r\n", this.ClickLevel);
            sb.AppendFormat("TimeStamp : {0}; \r\n", this.TimeStamp);
            sb.AppendFormat("Position : {0}; \r\n", this.Position);
            return sb.ToString();
        }

        public override byte GetStatusCode()
        {
            return (byte)Status;
        }

        /// <summary>
        /// isUp is the data1 passed to Update: 0 means press, anything else means release.
        /// Returning false rejects the event, so Update keeps the previous timestamp and position;
        /// this happens for a press while pressed and a release while released.
        /// </summary>
        protected override bool InnerAct(UInt32 timeStamp, Point position, bool isContinuous, Int32 isUp, Object prevActPart)
        {
            ButtonStatus prevStatus = Status;
            if (isUp == 0)
            {
                if (IsPressed)
                {
                    return false;
                }
                // A new press clears a wheel, or another button that is no longer pressed, if it
                // acted last, so its state does not linger.
                InputPart prevPart = prevActPart as InputPart;
                if (prevPart != null)
                {
                    if (prevPart.Type == InputPartType.Wheel ||
                        (prevPart.Type == InputPartType.Button && !Object.ReferenceEquals(prevPart,this) && !(prevPart as InputButton).IsPressed))
                    {
                        prevPart.Reset();
                    }
                }
                // A quick press close to the last event raises the click level. Once the level
                // exceeds MaxClick, the sequence restarts at level 1 as a plain Down with
                // ImmediateSubmit set.
                if (isContinuous && MaxClick > 1)
                {
                    // With MaxClick 3: a press gives Down at level 1 and a quick release gives
                    // Click. A quick press at level 2 gives DoubleDown, then DoubleClick; level 3
                    // gives TripleDown, then TripleClick. A fourth quick press exceeds 3 and
                    // restarts as Down.
                    _clickLevel++;
                    if (_clickLevel <= MaxClick)
                    {
                        if (prevStatus == ButtonStatus.Click)
                        {
                            Status = ButtonStatus.DoubleDown;
                        }
                        else if (prevStatus == ButtonStatus.DoubleClick && MaxClick > 2)
                        {
                            Status = ButtonStatus.TripleDown;
                        }
                        else if (MaxClick > 3)
                        {
                            Status = ButtonStatus.MultipleDown;
                        }
                        else
                        {
                            // After an Up or Nothing a quick press starts a new sequence.
                            ImmediateSubmit = false;
                            _clickLevel = 1;
                            Status = ButtonStatus.Down;
                        }
                    }
                    else
                    {
                        ImmediateSubmit = true;
                        _clickLevel = 1;
                        Status = ButtonStatus.Down;
                    }
                }
                else
                {
                    ImmediateSubmit = false;
                    _clickLevel = 1;
                    Status = ButtonStatus.Down;
                }
                IsPressed = true;
            }
            else
            {
                if (!IsPressed)
                {
                    return false;
                }
                // A quick, nearby release turns each Down variant into its Click variant, and a
                // slow or distant one into its Up variant; any other prior status, such as
                // MultipleDown, maps to the Multiple form.
                if (IsPressed && isContinuous)
                {
                    if (prevStatus == ButtonStatus.Down)
                    {
                        Status = ButtonStatus.Click;
                    }
                    else if (prevStatus == ButtonStatus.DoubleDown)
                    {
                        Status = ButtonStatus.DoubleClick;
                    }
                    else if (prevStatus == ButtonStatus.TripleDown)
                    {
                        Status = ButtonStatus.TripleClick;
                    }
                    else
                    {
                        Status = ButtonStatus.MultipleClick;
                    }
                }
                else
                {
                    if (prevStatus == ButtonStatus.Down)
                    {
                        Status = ButtonStatus.Up;
                    }
                    else if (prevStatus == ButtonStatus.DoubleDown)
                    {
                        Status = ButtonStatus.DoubleUp;
                    }
                    else if (prevStatus == ButtonStatus.TripleDown)
                    {
                        Status = ButtonStatus.TripleUp;
                    }
                    else
                    {
                        Status = ButtonStatus.MultipleUp;
                    }
                }
                IsPressed = false;
            }
            return true;
        }

        /// <summary>
        /// All three tests are strict, e.g. with ClickSize 4×4 a horizontal move of -3 passes and
        /// one of 4 fails; the last two arguments are ignored.
        /// </summary>
        protected override bool IsContinuous(UInt32 timeSpan, Int32 hSpan, Int32 vSpan, Int32 unUsed1, Object unUsed2)
        {
            if (timeSpan < ClickSpeed)
            {
                if (hSpan.AbsoluteValue() < ClickSize.Width)
                {
                    if (vSpan.AbsoluteValue() < ClickSize.Height)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// _clickLevel is left unchanged; the next non-continuous press sets it back to 1.
        /// </summary>
        protected override void InnerReset()
        {
            this.IsPressed = false;
            Status = ButtonStatus.Nothing;
        }
    }
}
