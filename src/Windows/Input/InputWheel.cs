using System.Text;
using _Point = System.Drawing.Point;
using _Windows = System.Windows.Forms;

namespace System.Windows.Input
{
    /// <summary>
    /// 滚动输入模块
    /// </summary>
    public class InputWheel : InputPart
    {
        /// <summary>
        /// 初始化模块，默认翻滚间隔时间为系统配置
        /// </summary>
        public InputWheel() : base(InputPartType.Wheel)
        {
            // Default interval is the system double-click time, in milliseconds.
            this.RollSpeed = _Windows.SystemInformation.DoubleClickTime;
        }

        /// <summary>
        /// 初始化模块
        /// </summary>
        /// <param name="rollSpeed">滚轮翻动间隔时间，单位：毫秒</param>
        public InputWheel(double rollSpeed) : base(InputPartType.Wheel)
        {
            this.RollSpeed = rollSpeed;
        }

        /// <summary>
        /// 滚轮翻动间隔时间，0.5秒表示0.5秒内的操作为持续。默认为当前系统鼠标双击时间。单位：毫秒
        /// </summary>
        public double RollSpeed { get; set; }

        /// <summary>
        /// 持续翻滚的次数
        /// </summary>
        public int ContinualRollCount { get; set; }

        /// <summary>
        /// 翻滚增量，向上为正，向下为负
        /// </summary>
        public int WheelDelta { get; set; }

        private MouseWheelStatus _status;
        /// <summary>
        /// 获取或设置翻滚状态
        /// </summary>
        public MouseWheelStatus Status
        {
            get
            {
                // Status decays to Nothing once the elapsed ticks times 0.6 exceed RollSpeed.
                // Example: with RollSpeed 500, the reset comes more than about 833 ms after
                // TimeStamp. Reading Status, and so ToString, can change the stored state. Both
                // sides are taken as Int32, so the difference stays right when the tick count wraps.
                if ((System.Environment.TickCount - (Int32)this.TimeStamp) * 0.6 > RollSpeed)
                {
                    _status = MouseWheelStatus.Nothing;
                }
                return _status;
            }
            set { _status = value; }
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <returns>模块状态的文本描述</returns>
        public override string ToString()
        {
            var buffer = new StringBuilder(100);
            buffer.AppendFormat("Type : {0}; \r\n", this.Type);
            buffer.AppendFormat("Enabled : {0}; \r\n", this.Enabled);
            buffer.AppendFormat("ImmediateSubmit : {0}; \r\n", this.ImmediateSubmit);
            buffer.AppendFormat("RollSpeed : {0}; \r\n", this.RollSpeed);
            buffer.AppendLine();
            buffer.AppendFormat("Status : {0}; \r\n", this.Status);
            buffer.AppendFormat("ContinualRollCount : {0}; \r\n", this.ContinualRollCount);
            buffer.AppendFormat("WheelDelta : {0}; \r\n", this.WheelDelta);
            buffer.AppendFormat("TimeStamp : {0}; \r\n", this.TimeStamp);
            buffer.AppendFormat("Position : {0}; \r\n", this.Position);
            return buffer.ToString();
        }

        /// <summary>
        /// 获取状态码
        /// </summary>
        /// <returns>状态码</returns>
        public override byte GetStatusCode()
        {
            return (byte)this.Status;

        }
        /// <summary>
        /// 激活模块
        /// </summary>
        /// <param name="timeStamp">动作发生的时间</param>
        /// <param name="position">动作发生时的指针位置</param>
        /// <param name="isContinuous">是否持续性动作</param>
        /// <param name="statusCode">状态码</param>
        /// <param name="delta">滚动增量</param>
        /// <returns>操作成功否</returns>
        protected override bool InnerAct(uint timeStamp, _Point position, bool isContinuous, int statusCode, object delta)
        {
            // A null delta converts to 0; a value that cannot be converted throws.
            this.WheelDelta = Convert.ToInt32(delta);//获得滚动增量
            this.Status = (MouseWheelStatus)statusCode;
            // The first roll counts as 1, and each continuous roll adds 1, so three continuous
            // rolls give 3.
            if (isContinuous)
                this.ContinualRollCount += 1;
            else this.ContinualRollCount = 1;
            return true;
        }

        /// <summary>
        /// 判断操作是否为持续操作
        /// </summary>
        /// <param name="timeSpan">距离最近一次操作的时间间隔</param>
        /// <param name="hSpan">横轴距离最近一次操作的偏移量</param>
        /// <param name="vSpan">纵轴距离最近一次操作的偏移量</param>
        /// <param name="statusCode">状态码</param>
        /// <param name="unUsed">保留</param>
        /// <returns>不连续则为否，否则为是</returns>
        protected override bool IsContinuous(uint timeSpan, int hSpan, int vSpan, int statusCode, object unUsed)
        {
            // Continuous only within RollSpeed and with the same status code. Position offsets are
            // ignored. Status may already have decayed to Nothing when it is compared here.
            return timeSpan < this.RollSpeed && (int)this.Status == statusCode;
        }
        /// <summary>
        /// 重置状态
        /// </summary>
        protected override void InnerReset()
        {
            // Count is reset to 0 rather than 1, because no roll has happened yet.
            this.WheelDelta = 0;
            this.ContinualRollCount = 0;
            this.Status = MouseWheelStatus.Nothing;
        }

    }

}
