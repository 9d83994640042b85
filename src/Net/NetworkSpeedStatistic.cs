/*
 * Keeps transfer statistics for one network source. These are running totals of length and time
 * from successful updates, failure and retry counters, and two ring buffers holding the last
 * SpeedHistoryCount speed and reliability samples. _update and _update_fail change this state
 * under a lock, and the properties derive averages, extremes, a disabled flag and a retry decision
 * from it. Save writes the state in a fixed order, and the stream constructor reads it back in the
 * same order or discards it when the last update is older than ValidSpeedHistoryTime minutes.
 */
using System.Linq;
using System.IO;

namespace System.Net
{
    /// <summary>
    /// 刻画网速
    /// </summary>
    public class NetworkSpeedStatistic
    {
        /// <summary>
        /// 要求判断网速的间隔时间。
        /// </summary>
        public static double ValidSpeedHistoryTime = 60;
        /// <summary>
        /// 历史网速记录数量
        /// </summary>
        public static int SpeedHistoryCount = 5;
        /// <summary>
        /// 连续失败次数上限
        /// </summary>
        public static int ContinuousFailLimit = 4;
        /// <summary>
        /// 重试上限
        /// </summary>
        public static int RetryLimit = 3;
        /// <summary>
        /// 重试间隔
        /// </summary>
        public static double RetryInterval = 5;
        /// <summary>
        /// Number of samples written since the history was last restarted. It is not wrapped, so a
        /// sample's slot is this value modulo the array length.
        /// </summary>
        private int _historyidx;
        /// <summary>
        /// Each slot holds the running total speed _len / _time at the time of its sample, not the
        /// speed of that one transfer.
        /// </summary>
        private double[] _history_speed;
        private int _len;
        private int _time;
        private DateTime _normal_lastupdate;
        private DateTime _lastupdate;
        private int _count;
        private int _failcount;
        /// <summary>
        /// Reset to 0 by every successful update; Disabled compares it with ContinuousFailLimit.
        /// </summary>
        private int _continuous_failcount;
        private int _retrycount;
        /// <summary>
        /// Failures recorded while disabled since the last success; Retryable compares it with
        /// RetryLimit.
        /// </summary>
        private int _continuous_retrycount;
        private double[] _history_reliability;
        /// <summary>
        /// Taken only by _update and _update_fail; the property getters read the fields without it.
        /// </summary>
        private Object _updatelock;
        internal void Save(Stream fs)
        {
            // Every record is written; the reader skips a stale one.
            {
                // The field order here must match the stream constructor exactly, since nothing in
                // the stream marks which field is which.
                fs.WriteDateTime(_lastupdate);
                fs.WriteDateTime(_normal_lastupdate);
                fs.WriteInt32(_historyidx);
                fs.WriteInt32(_history_speed.Length);
                foreach (var n in _history_speed)
                {
                    fs.WriteDouble(n);
                }
                fs.WriteInt32(_history_reliability.Length);
                foreach (var n in _history_reliability)
                {
                    fs.WriteDouble(n);
                }
                fs.WriteInt32(_len);
                fs.WriteInt32(_time);
                fs.WriteInt32(_count);
                fs.WriteInt32(_failcount);
                fs.WriteInt32(_continuous_failcount);
                fs.WriteInt32(_retrycount);
                fs.WriteInt32(_continuous_retrycount);
            }
        }
        internal NetworkSpeedStatistic(Stream fs)
            : this()
        {
            // this() has already set up the arrays, the lock and a fresh state, which stays in use
            // when the record is stale.
            DateTime lastupdate = fs.ReadDateTime();
            if ((DateTime.Now - lastupdate).TotalMinutes <= ValidSpeedHistoryTime)
            {
                _lastupdate = lastupdate;
                _normal_lastupdate = fs.ReadDateTime();
                _historyidx = fs.ReadInt32();
                int count = fs.ReadInt32();
                // The arrays take the saved lengths, which may differ from the current
                // SpeedHistoryCount.
                _history_speed = new double[count];
                for (int i = 0; i < count; i++)
                {
                    _history_speed[i] = fs.ReadDouble();
                }
                count = fs.ReadInt32();
                _history_reliability = new double[count];
                for (int i = 0; i < count; i++)
                {
                    _history_reliability[i] = fs.ReadDouble();
                }
                _len = fs.ReadInt32();
                _time = fs.ReadInt32();
                _count = fs.ReadInt32();
                _failcount = fs.ReadInt32();
                _continuous_failcount = fs.ReadInt32();
                _retrycount = fs.ReadInt32();
                _continuous_retrycount = fs.ReadInt32();
            }
            else
            {
                // The skips mirror Save after the first DateTime: 8 bytes for the second DateTime,
                // 4 for _historyidx, 8 per double in each length-prefixed array, then the seven
                // Int32 counters.
                fs.SkipInt64();
                fs.SkipInt32();
                fs.SeekForward(fs.ReadInt32() * 8);
                fs.SeekForward(fs.ReadInt32() * 8);
                fs.SeekForward(7 * 4);
            }
        }

        internal void _update_fail()
        {
            lock (_updatelock)
            {
                _count++;
                _failcount++;
                _continuous_failcount++;
                // Disabled is checked after the increment, so the failure that first disables the
                // source is already counted as a retry. With ContinuousFailLimit 4 this is the
                // fifth failure in a row.
                if (Disabled)
                {
                    _continuous_retrycount++;
                    _retrycount++;
                }
                // Failures move _lastupdate but not _normal_lastupdate, so Retryable measures its
                // wait from the latest attempt.
                _lastupdate = DateTime.Now;
            }
        }

        internal void _update(int len, int time, double reliability)
        {
            lock (_updatelock)
            {
                _len += len;
                _time += time;
                _count++;
                // A success ends both runs, which clears Disabled.
                _continuous_failcount = 0;
                _continuous_retrycount = 0;
                // When the last success is more than ValidSpeedHistoryTime minutes old, writing
                // restarts at slot 0. After this update the statistics see only this one new
                // sample, and the older slots are overwritten as new samples arrive.
                if ((DateTime.Now - _normal_lastupdate).TotalMinutes > ValidSpeedHistoryTime)
                {
                    _historyidx = 0;
                }
                // The index keeps counting past the history length (a count at or past it means
                // the history is full); the slot wraps around.
                _history_reliability[_historyidx % _history_reliability.Length] = reliability;
                // With transfers of 1000 in 10 and then 3000 in 10, the stored samples are 100 and
                // then 4000 / 20 = 200. If the total time is still 0, the double division gives
                // infinity, or NaN when the length is 0 as well.
                _history_speed[_historyidx++ % _history_speed.Length] = (double)_len / _time;
                _normal_lastupdate = DateTime.Now;
                _lastupdate = DateTime.Now;
            }
        }

        /// <summary>
        /// 近期可靠率
        /// </summary>
        public double Reliability
        {
            get
            {
                // -1 means no successful update has been recorded yet.
                if (_historyidx == 0)
                {
                    return -1;
                }
                else if (_historyidx >= _history_reliability.Length)
                {
                    return _history_reliability.Average();
                }
                else
                {
                    // Before the buffer is full, only slots 0 to _historyidx - 1 belong to the
                    // current run. With 5 slots and _historyidx 3, the mean of slots 0 to 2 is
                    // returned.
                    var result = _history_reliability[0];
                    for (var i = 1; i < _historyidx; i++)
                    {
                        result += _history_reliability[i];
                    }
                    return result / _historyidx;
                }
            }
        }
        /// <summary>
        /// 上一次的下载的可靠率
        /// </summary>
        public double LastReliability
        {
            get
            {
                // Needs at least one successful update. With _historyidx 0 the C# remainder is -1,
                // and the array access throws.
                return _history_reliability[(_historyidx - 1) % _history_reliability.Length];
            }
        }
        /// <summary>
        /// 重试次数
        /// </summary>
        public int RetryCount
        {
            get
            {
                return _retrycount;
            }
        }
        /// <summary>
        /// 总长度
        /// </summary>
        public int TotalLength
        {
            get
            {
                return _len;
            }
        }
        /// <summary>
        /// 总时间
        /// </summary>
        public int TotalTime
        {
            get
            {
                return _time;
            }
        }
        /// <summary>
        /// 平均网速
        /// </summary>
        public double Speed
        {
            get
            {
                if (_len == 0)
                {
                    return 0;
                }
                else
                {
                    // Total length over total time, so long transfers weigh more than short ones.
                    return (double)_len / _time;
                }
            }
        }
        /// <summary>
        /// 近期平均网速
        /// </summary>
        public double RecentSpeed
        {
            get
            {
                // Same rules as Reliability, applied to the speed samples.
                if (_historyidx == 0)
                {
                    return -1;
                }
                else if (_historyidx >= _history_speed.Length)
                {
                    return _history_speed.Average();
                }
                else
                {
                    var result = _history_speed[0];
                    for (var i = 1; i < _historyidx; i++)
                    {
                        result += _history_speed[i];
                    }
                    return result / _historyidx;
                }
            }
        }
        /// <summary>
        /// 上一次普通更新时间
        /// </summary>
        public DateTime LastNormalUpdate
        {
            get
            {
                return _normal_lastupdate;
            }
        }
        /// <summary>
        /// 上一次更新（包括更新失败）时间。
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                return _lastupdate;
            }
        }
        /// <summary>
        /// 失败次数
        /// </summary>
        public int FailCount
        {
            get
            {
                return _failcount;
            }
        }
        /// <summary>
        /// 是否被屏蔽
        /// </summary>
        public bool Disabled
        {
            get
            {
                // True from the (ContinuousFailLimit + 1)th failure in a row until the next
                // success.
                return _continuous_failcount > ContinuousFailLimit;
            }
        }
        /// <summary>
        /// 是否应该重试
        /// </summary>
        public bool Retryable
        {
            get
            {
                // True only while disabled, with fewer than RetryLimit failures counted as retries
                // since the last success, and more than RetryInterval minutes after the last
                // update of any kind.
                if (Disabled)
                {
                    if (_continuous_retrycount < RetryLimit)
                    {
                        return (DateTime.Now - _lastupdate).TotalMinutes > RetryInterval;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 最近最大网速。
        /// </summary>
        public double RecentMaximumSpeed
        {
            get
            {
                // There is no empty check: with _historyidx 0 the loop does not run, and slot 0 is
                // returned as it stands.
                if (_historyidx >= _history_speed.Length)
                {
                    return _history_speed.Max();
                }
                else
                {
                    var result = _history_speed[0];
                    for (var i = 1; i < _historyidx; i++)
                    {
                        if (result < _history_speed[i])
                        {
                            result = _history_speed[i];
                        }
                    }
                    return result;
                }
            }
        }
        /// <summary>
        /// 最近最小网速。
        /// </summary>
        public double RecentMinimumSpeed
        {
            get
            {
                if (_historyidx >= _history_speed.Length)
                {
                    return _history_speed.Min();
                }
                else
                {
                    var result = _history_speed[0];
                    for (var i = 1; i < _historyidx; i++)
                    {
                        if (result > _history_speed[i])
                        {
                            result = _history_speed[i];
                        }
                    }
                    return result;
                }
            }
        }
        /// <summary>
        /// 历史网速方差。
        /// </summary>
        public double Variance
        {
            get
            {
                // Sums the squared deviation of each current sample from the overall speed,
                // counting it as negative when the sample is below that speed, and does not divide
                // by the count. Samples 100 and 250 against an overall speed of 200 give -10000 +
                // 2500 = -7500.
                double _speed = (double)_len / _time;
                if (_historyidx >= _history_speed.Length)
                {
                    return _history_speed.Sum(n => n - _speed > 0 ? Math.Pow(n - _speed, 2) : -Math.Pow(n - _speed, 2));
                }
                else
                {
                    var result = (double)0;
                    for (var i = 0; i < _historyidx; i++)
                    {
                        var n = _history_speed[i] - _speed;
                        result += n > 0 ? Math.Pow(n, 2) : -Math.Pow(n, 2);
                    }
                    return result;
                }
            }
        }
        internal NetworkSpeedStatistic()
        {
            _normal_lastupdate = DateTime.Now;
            // Buffer sizes are fixed here, so changing SpeedHistoryCount later affects only
            // instances built afterwards.
            _history_speed = new double[SpeedHistoryCount];
            _history_reliability = new double[SpeedHistoryCount];
            _updatelock = new Object();
        }
        internal NetworkSpeedStatistic(int len, int time, double reliability)
            : this()
        {
            // The initial sample fills slot 0 and _historyidx starts at 1.
            _update(len, time, reliability);
        }
    }
}
