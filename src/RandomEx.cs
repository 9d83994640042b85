/*
 * Extension methods that draw random strings, integers, longs, doubles, floats and booleans from a
 * Random. Every range method accepts its two bounds in either order and first sorts them into low
 * and high. The overloads that extend int, double or float take no Random argument and get one
 * from GetRandom. GetRandom hands out the shared m_rnd, or a fresh Random seeded from m_rnd when
 * it is called again within the same TickCount reading.
 */
using System;

namespace System
{
    /// <summary>
    /// 创建某个类型的随机值，并返回这些随机值
    /// </summary>
    public static class RandomEx
    {
        /// <summary>
        /// 创建某个范围内的随机字符串
        /// </summary>
        /// <param name="r"></param>
        /// <param name="minChr"></param>
        /// <param name="maxChr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string NextString(this Random r, char minChr, char maxChr, int length)
        {
            int min, max;
            // Bounds may come in either order: 'z','a' and 'a','z' both become Next(97, 123),
            // which gives 'a' to 'z' inclusive. Equal bounds always give that one character.
            if (minChr < maxChr)
            {
                min = (int)minChr;
                max = (int)maxChr + 1; //Random.Next 返回范围包含下限而不包含上限。此处为包含上限 
            }
            else
            {
                min = (int)maxChr;
                max = (int)minChr + 1;
            }

            // The array is filled from the last index down. A length of zero gives an empty
            // string, and a negative length makes the array allocation throw.
            char[] cs = new char[length];
            while (length-- > 0)
                cs[length] = (char)r.Next(min, max);

            return new string(cs);
        }
        /// <summary>
        /// 创建限制长度范围内的随机字符串
        /// </summary>
        /// <param name="r"></param>
        /// <param name="minChr"></param>
        /// <param name="maxChr"></param>
        /// <param name="minlen"></param>
        /// <param name="maxlen"></param>
        /// <returns></returns>
        public static string NextString(this Random r, char minChr, char maxChr, int minlen, int maxlen)
        {
            // The length includes maxlen.
            return NextString(r, minChr, maxChr, r.Next(minlen, maxlen + 1));
        }
        /// <summary>
        /// 返回介于指定范围之间的一个值(字符整数型)
        /// </summary>
        /// <param name="fromValue">指定范围的底值</param>
        /// <param name="toValue">指定范围的顶值</param>
        /// <returns></returns>
        public static int NextInteger(this int fromValue, int toValue)
        {
            int low, high;
            if (fromValue < toValue)
            {
                low = fromValue;
                high = toValue;
            }
            else
            {
                low = toValue;
                high = fromValue;
            }
            Random r = GetRandom();
            // Adding 1 makes the upper bound inclusive: 5.NextInteger(1) and 1.NextInteger(5) both
            // return 1 to 5.
            return r.Next(low, high + 1);
        }

        #region 扩展方法的例子

        public static int Next(this Random r, int fromValue, int toValue, bool toValueInclusive)
        {
            int low, high;
            if (fromValue < toValue)
            {
                low = fromValue;
                high = toValue;
            }
            else
            {
                low = toValue;
                high = fromValue;
            }
            // With toValueInclusive false the result lies in [low, high), so equal bounds return
            // low.
            return r.Next(low, toValueInclusive ? high + 1 : high);
        }

        /// <summary>
        /// 返回指定范围之间的一个随机值
        /// </summary>
        public static long Next(this Random r, long fromValue, long toValue)
        {
            long low, high;
            if (fromValue < toValue)
            {
                low = fromValue;
                high = toValue;
            }
            else
            {
                low = toValue;
                high = fromValue;
            }
            // Scales NextDouble, which lies in [0, 1), onto the span and truncates the result. For
            // example, 10 and 20 give 10 to 19, and 20 is never returned.
            return (long)(r.NextDouble() * (high - low)) + low;
        }

        /// <summary>
        /// 返回随机的 true 或 false
        /// </summary>
        /// <param name="rnd"></param>
        /// <returns></returns>
        public static bool NextBoolean(this Random rnd)
        {
            // A draw below 0.5 gives true and a draw above 0.5 gives false. Only an exact 0.5
            // falls back on whether Environment.TickCount is even.
            double val = rnd.NextDouble();
            if (val < 0.5)
                return true;
            else
                if (val > 0.5)
                return false;
            else
            {
                int i = Environment.TickCount;
                if (i % 2 == 0) return true;
                else return false;
            }
        }
        /// <summary>
        /// 返回指定几率的true或false(如：oddsOfTrue=0.75，返回true的几率为75%，false的几率为25%。)
        /// </summary>
        /// <param name="rnd"></param>
        /// <param name="oddsOfTrue">true值的几率</param>
        /// <returns></returns>
        public static bool NextBoolean(this Random rnd, double oddsOfTrue)
        {
            // Both ends of the range are excluded, so 0, 1, values outside the range and NaN all
            // throw ArgumentException. With 0.75, a draw below 0.75 gives true.
            if (oddsOfTrue < 1 && oddsOfTrue > 0)
            {
                double val = rnd.NextDouble();
                if (val < oddsOfTrue)
                    return true;
                else
                    if (val > oddsOfTrue)
                    return false;
                else
                {
                    int i = Environment.TickCount;
                    if (i % 2 == 0) return true;
                    else return false;
                }
            }
            else
                throw new ArgumentException("The value of odds of returning true is not valid.");
        }
        #endregion#region

        /// <summary>
        /// 返回介于指定范围之间的一个值(浮点型)
        /// </summary>
        /// <param name="fromValue">指定范围的底值</param>
        /// <param name="toValue">指定范围的顶值</param>
        /// <returns></returns>
        public static double NextDouble(this double fromValue, double toValue)
        {
            // Takes its Random from GetRandom, then follows NextDouble(Random, ...):
            // 2.0.NextDouble(1.0) lies in [1.0, 2.0).
            return NextDouble(GetRandom(), fromValue, toValue);
        }

        /// <summary>
        /// 创建指定最小值与最大值之间的某个随机值
        /// </summary>
        /// <param name="r"></param>
        /// <param name="fromValue"></param>
        /// <param name="toValue"></param>
        /// <returns></returns>
        /// <example>
        /// Random r = new Random();
        /// Console.WriteLine(r.NextDouble(3.1415, 1.414));
        /// Console.ReadKey();
        /// </example>
        public static double NextDouble(this Random r, double fromValue, double toValue)
        {
            double low, high;
            if (fromValue < toValue)
            {
                low = fromValue;
                high = toValue;
            }
            else
            {
                low = toValue;
                high = fromValue;
            }
            // The result lies in [low, high), e.g. 3.1415 and 1.414 give 1.414 plus up to 1.7275.
            return r.NextDouble() * (high - low) + low;
        }
        /// <summary>
        /// 创建指定最小值与最大值之间的某个随机值
        /// </summary>
        /// <param name="r"></param>
        /// <param name="fromValue">指定范围的底值</param>
        /// <param name="toValue">指定范围的顶值</param>
        /// <returns></returns>
        public static float NextFloat(this Random r, float fromValue, float toValue)
        {
            float low, high;
            if (fromValue < toValue)
            {
                low = fromValue;
                high = toValue;
            }
            else
            {
                low = toValue;
                high = fromValue;
            }
            // The draw is narrowed to float before being scaled onto the span between the sorted
            // bounds.
            return (float)r.NextDouble() * (high - low) + low;
        }

        /// <summary>
        /// 返回介于指定范围之间的一个值(浮点型)
        /// </summary>
        /// <param name="fromValue">指定范围的底值</param>
        /// <param name="toValue">指定范围的顶值</param>
        /// <returns></returns>
        public static float NextFloat(this float fromValue, float toValue)
        {
            // Computes the value in double through NextDouble(Random, ...) and only then narrows
            // it to float.
            return (float)NextDouble(GetRandom(), fromValue, toValue);
        }

        /// <summary>
        /// Holds the TickCount of the last GetRandom call that returned m_rnd; GetRandom compares
        /// the clock against it.
        /// </summary>
        static int m_seed = Environment.TickCount;
        /// <summary>
        /// The shared generator that GetRandom returns, and the source of seeds for the fresh
        /// generators it creates.
        /// </summary>
        static Random m_rnd = new Random();

        /// <summary>
        /// 不可使用new Random()产生随机数对象，应该使用此方法来创建Random对象，否则你的程序产生的随机值将不具有高强度的随机性。
        /// </summary>
        /// <returns></returns>
        public static Random GetRandom()
        {
            // A call in the same tick as the recorded one gets a new Random seeded from m_rnd, so
            // generators made within one tick do not share a clock-based seed. Otherwise the tick
            // is recorded and m_rnd is returned. Because m_seed starts at the TickCount of static
            // initialization, a first call in that same tick also gets a fresh Random.
            if (m_seed == Environment.TickCount)
                return new Random((int)(m_rnd.NextDouble() * int.MaxValue));
            m_seed = Environment.TickCount;
            return m_rnd;
        }
    }
}
