/*
 * Extension helpers for primitive values, points, lists, dates, menu items and timers, all in one
 * static class. Integer methods split a value into halves, copy its bytes into a new array, or
 * format it as hexadecimal digits. The byte-array ToHex overloads build on the single-byte
 * overload. Point methods measure distance and direction with Y treated as growing downward, so an
 * upward move counts as positive. The methods keep no state and can be called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Interop;

namespace System
{
    using Media;
    using Text;
    using Windows.Controls;
    using Windows.Input;
    using Windows.Interop;

    public static class GeneralExtension
    {
        /// <summary>
        /// Keeps only the low four bits: 0xA7 gives 0x07.
        /// </summary>
        public static byte LowerHalf(this byte value)
        {
            return (byte)(value & 0xf);
        }
        /// <summary>
        /// Masks the high four bits and shifts them down: 0xA7 gives 0x0A.
        /// </summary>
        public static byte HigherHalf(this byte value)
        {
            return (byte)((value & 0xf0) >> 4);
        }
        /// <summary>
        /// The 16-bit overloads read one byte through a pointer to the parameter's copy. LowerHalf
        /// takes the byte at the lowest address, which is the low-order byte only on little-endian
        /// hardware, so results follow machine byte order rather than arithmetic.
        /// </summary>
        public static byte LowerHalf(this short value)
        {
            unsafe
            {
                var ptr = &value;
                return *(byte*)ptr;
            }

        }
        /// <summary>
        /// Reads the byte one address above the value, which is the high-order byte on
        /// little-endian machines: 0x1234 gives 0x12 there.
        /// </summary>
        public static byte HigherHalf(this short value)
        {
            unsafe
            {
                var ptr = &value;
                return *((byte*)ptr + 1);
            }

        }
        public static byte LowerHalf(this ushort value)
        {
            unsafe
            {
                var ptr = &value;
                return *(byte*)ptr;
            }

        }
        public static byte HigherHalf(this ushort value)
        {
            unsafe
            {
                var ptr = &value;
                return *((byte*)ptr + 1);
            }
        }
        /// <summary>
        /// The same pointer approach at 16-bit width returns the first ushort in memory, so
        /// 0x12345678 gives 0x5678 on little-endian machines.
        /// </summary>
        public static ushort LowerHalf(this int value)
        {
            unsafe
            {
                var ptr = &value;
                return *(ushort*)ptr;
            }

        }
        /// <summary>
        /// Returns the second ushort in memory; on little-endian machines 0x12345678 gives 0x1234.
        /// </summary>
        public static ushort HigherHalf(this int value)
        {
            unsafe
            {
                var ptr = &value;
                return *((ushort*)ptr + 1);
            }
        }
        public static ushort LowerHalf(this uint value)
        {
            unsafe
            {
                var ptr = &value;
                return *(ushort*)ptr;
            }

        }
        public static ushort HigherHalf(this uint value)
        {
            unsafe
            {
                var ptr = &value;
                return *((ushort*)ptr + 1);
            }
        }
        /// <summary>
        /// The 64-bit overloads return each 32-bit word in memory order, as the narrower overloads
        /// do.
        /// </summary>
        public static uint LowerHalf(this long value)
        {
            unsafe
            {
                var ptr = &value;
                return *(uint*)ptr;
            }

        }
        public static uint HigherHalf(this long value)
        {
            unsafe
            {
                var ptr = &value;
                return *((uint*)ptr + 1);
            }
        }
        public static uint LowerHalf(this ulong value)
        {
            unsafe
            {
                var ptr = &value;
                return *(uint*)ptr;
            }

        }
        public static uint HigherHalf(this ulong value)
        {
            unsafe
            {
                var ptr = &value;
                return *((uint*)ptr + 1);
            }
        }
         /// <summary>
         /// 确定指定的对象实例是否满足于指定的范围。
         /// </summary>
         /// <typeparam name="T">实现了可比接口的类型。</typeparam>
         /// <param name="obj">要比较的指定对象。</param>
         /// <param name="lowerBound">范围的下限。</param>
         /// <param name="upperBound">范围的上限。</param>
         /// <returns>若指定对象的实例在此范围内（包含两端），则为true；否则为false。</returns>
        public static bool InclusiveBetween<T>(this T obj, T lowerBound, T upperBound) where T : IComparable<T>
        {
            return obj.CompareTo(lowerBound) >= 0 && obj.CompareTo(upperBound) <= 0;
        }
        /// <summary>
        /// Exclusive counterpart of InclusiveBetween: a value equal to either bound gives false,
        /// and if lowerBount is not below upperBount no value passes.
        /// </summary>
        public static bool Between<T>(this T obj, T lowerBount, T upperBount) where T : IComparable<T>
        {
            return obj.CompareTo(lowerBount) > 0 && obj.CompareTo(upperBount) < 0;
        }
        /// <summary>
        /// Uses the list's own Contains, so equality is whatever that list implementation applies.
        /// </summary>
        public static bool In<T>(this T obj, IList<T> list)
        {
            return list.Contains(obj);
        }
        /// <summary>
        /// The params form allows calls such as x.In(1, 2, 3); Array.IndexOf returns -1 when no
        /// element equals obj.
        /// </summary>
        public static bool In<T>(this T obj, params T[] array)
        {
            return Array.IndexOf(array, obj) != -1;
        }
        /// <summary>
        /// Pins the new array and stores the value through an int pointer, so the four bytes come
        /// out in machine byte order, the same as the int overload.
        /// </summary>
        public static unsafe byte[] ToBytes(this uint value)
        {
            var ret = new byte[4];
            fixed (byte* ptr = ret)
            {
                *(int*)ptr = (int)value;
            }
            return ret;
        }
        /// <summary>
        /// 将此数值转换为长度为8的字节数组。
        /// </summary>
        /// <param name="value">指定的数值。</param>
        /// <returns>长度为8的字节数组。</returns>
        /// <remarks>此操作为按位强制类型转换，结果由系统字节顺序控制。</remarks>
        public static unsafe byte[] ToBytes(this ulong value)
        {
            var ret = new byte[8];
            fixed (byte* ptr = ret)
            {
                *(long*)ptr = (long)value;
            }
            return ret;
        }

        /// <summary>
        /// 将此数值转换为长度为2的字节数组。
        /// </summary>
        /// <param name="value">指定的数值。</param>
        /// <returns>长度为2的字节数组。</returns>
        /// <remarks>此操作为按位强制类型转换，结果由系统字节顺序控制。</remarks>
        public static unsafe byte[] ToBytes(this ushort value)
        {
            var ret = new byte[2];
            fixed (byte* ptr = ret)
            {
                *(ushort*)ptr = (ushort)value;
            }
            return ret;
        }
        /// <summary>
        /// 将此数值转换为长度为4的字节数组。
        /// </summary>
        /// <param name="value">指定的数值。</param>
        /// <returns>长度为4的字节数组。</returns>
        /// <remarks>此操作为按位强制类型转换，结果由系统字节顺序控制。</remarks>
        public static unsafe byte[] ToBytes(this int value)
        {
            var ret = new byte[4];
            fixed (byte* ptr = ret)
            {
                *(int*)ptr = (int)value;
            }
            return ret;
        }
        /// <summary>
        /// 将此数值转换为长度为8的字节数组。
        /// </summary>
        /// <param name="value">指定的数值。</param>
        /// <returns>长度为8的字节数组。</returns>
        /// <remarks>此操作为按位强制类型转换，结果由系统字节顺序控制。</remarks>
        public static unsafe byte[] ToBytes(this long value)
        {
            var ret = new byte[8];
            fixed (byte* ptr = ret)
            {
                *(long*)ptr = (long)value;
            }
            return ret;
        }
        /// <summary>
        /// 将此数值转换为长度为2的字节数组。
        /// </summary>
        /// <param name="value">指定的数值。</param>
        /// <returns>长度为2的字节数组。</returns>
        /// <remarks>此操作为按位强制类型转换，结果由系统字节顺序控制。</remarks>
        public static unsafe byte[] ToBytes(this short value)
        {
            var ret = new byte[2];
            fixed (byte* ptr = ret)
            {
                *(short*)ptr = (short)value;
            }
            return ret;
        }
        //转换为16进制
        public static string ToHex(this ulong number, bool fullLength = true)
        {
            // With fullLength the format becomes X16, which pads with leading zeros to the type's
            // full width; without it the format is plain X with no padding.
            return string.Format("{0:X" + (fullLength ? 16.ToString() : "") + "}", number);
        }
        public static string ToHex(this uint number, bool fullLength = true)
        {
            return string.Format("{0:X" + (fullLength ? 8.ToString() : "") + "}", number);
        }
        public static string ToHex(this ushort number, bool fullLength = true)
        {
            return string.Format("{0:X" + (fullLength ? 4.ToString() : "") + "}", number);
        }
        public static string ToHex(this byte number,bool fullLength=true)
        {
            // Example: 10 gives "0A" with fullLength and "A" without.
            return string.Format("{0:X"+(fullLength?"2":"")+"}", number);
        }
        public static string ToHex(this long number, bool fullLength = true)
        {
            return string.Format("{0:X" + (fullLength ? 16.ToString() : "") + "}", number);
        }
        public static string ToHex(this int number, bool fullLength = true)
        {
            // Negative signed values format as their two's-complement bits at the type's width: -1
            // gives "FFFFFFFF".
            return string.Format("{0:X" + (fullLength ? 8.ToString() : "") + "}", number);
        }
        public static string ToHex(this short number, bool fullLength = true)
        {
            return string.Format("{0:X" + (fullLength ? 4.ToString() : "") + "}", number);
        }
        public static string ToHex(this sbyte number, bool fullLength = true)
        {
            return string.Format("{0:X" + (fullLength ? "2" : "") + "}", number);

        }
        public static string ToHex(this byte[] numbers)
        {
            // Each byte adds exactly two digits through the padded single-byte ToHex, so the
            // output is twice the array length.
            var sb = new StringBuilder((numbers.Length * 2) + 1);//多一个字符空间
            for (int i = 0; i < numbers.Length; i++)
            {
                sb.Append(numbers[i].ToHex());
            }
            return sb.ToString();
        }
        public static string ToHex(this byte[] numbers, char separator)
        {//空格为第一个
            // An empty array returns null here, while the string-separator overload returns an
            // empty string.
            if (numbers.Length == 0) return null;
            else
            {

                var sb = new StringBuilder((numbers.Length) * 3);
                for (int i = 0; i < numbers.Length; i++)
                {
                    // The separator goes before every byte, including the first: {0x1A, 0x02} with
                    // ' ' gives " 1A 02".
                    sb.Append(separator);
                    sb.Append(numbers[i].ToHex());
                }
                return sb.ToString();
            }
        }
        public static string ToHex(this byte[] numbers, string separator)
        {//空格为第一个
            // Capacity reserves two digits plus one separator per byte, which matches the output
            // length exactly.
            var sb = new StringBuilder((numbers.Length) * (2+separator.Length));
            for (int i = 0; i < numbers.Length; i++)
            {
                sb.Append(separator);
                sb.Append(numbers[i].ToHex());
            }
            return sb.ToString();
        }
        public static int AbsoluteValue(this int value)
        {
            if (value < 0) return -value;
            else return value;
        }
        public static long AbsoluteValue(this long value)
        {
            if (value < 0) return -value;
            else return value;
        }
        public static double AbsoluteValue(this double value)
        {
            if (value >= 0) return value;
            else return -value;
        }
        public static float AbsoluteValue(this float value)
        {
            if (value >= 0) return value;
            else return -value;
        }
        public static sbyte AbsoluteValue(this sbyte value)
        {
            return value >= 0 ? value : (sbyte)-value;
        }
        
        public static double GetDistance(this Point startPoint, Point endPoint)
        {
            int deltaX = endPoint.X - startPoint.X;
            // The Y difference is start minus end, so in screen coordinates that grow downward,
            // moving up gives a positive deltaY; the distance does not depend on this sign.
            int deltaY = startPoint.Y - endPoint.Y;
            // Takes the square root via Math.Pow with exponent 0.5: from (0,0) to (3,4) gives 5.
            return (Math.Pow(deltaX * deltaX + deltaY * deltaY, 0.5));
        }
        /// <summary>
        /// Returns NaN for equal points, since the distance divisor would be zero. Otherwise it
        /// returns deltaY over distance, which is positive when the end point lies above the start.
        /// </summary>
        public static double GetSine(this Point startPoint, Point endPoint)
        {
            //欧几里德定理
            if (startPoint == endPoint) return double.NaN;
            else
            {
                int deltaX = endPoint.X - startPoint.X;
                int deltaY = startPoint.Y - endPoint.Y;
                var distance = Math.Pow(deltaX * deltaX + deltaY * deltaY, 0.5);
                // deltaY is an int and distance a double, so the division is in floating point:
                // (0,0) to (3,-4) gives 4 / 5 = 0.8.
                return deltaY / distance;
            }
        }
        /// <summary>
        /// Like GetSine, but returns deltaX over distance, so it is positive when the end lies to
        /// the right; equal points give NaN.
        /// </summary>
        public static double GetCosine(this Point startPoint, Point endPoint)
        {
            //欧几里德定理
            if (startPoint == endPoint) return double.NaN;
            else
            {
                int deltaX = endPoint.X - startPoint.X;
                int deltaY = startPoint.Y - endPoint.Y;
                var distance = Math.Pow(deltaX * deltaX + deltaY * deltaY, 0.5);
                return deltaX / distance;
            }
        }
        public static double GetTan(this Point startPoint, Point endPoint)
        {
            int deltaX = endPoint.X - startPoint.X;
            int deltaY = startPoint.Y - endPoint.Y;
            // A vertical segment, including equal points, gives NaN rather than an infinity.
            if (deltaX == 0) return double.NaN;
            return (double)deltaY / (double)deltaX;
        }
        public static double GetCotan(this Point startPoint, Point endPoint)
        {
            int deltaX = endPoint.X - startPoint.X;
            int deltaY = startPoint.Y - endPoint.Y;
            // A horizontal segment, including equal points, gives NaN.
            if (deltaY == 0) return double.NaN;
            return (double)deltaX / (double)deltaY;
        }
        public static double GetAngle(this Point startPoint, Point endPoint)
        {
            if (startPoint == endPoint) return double.NaN;
            int deltaX = endPoint.X - startPoint.X;
            int deltaY = startPoint.Y - endPoint.Y;
            var distance = Math.Pow(deltaX * deltaX + deltaY * deltaY, 0.5);
            var sin = (double)deltaY / distance;
            // Asin only yields values from -π/2 to π/2, so the signs of deltaX and deltaY pick the
            // quadrant. The result lies in [0, 2π), measured counterclockwise with up as positive.
            var angle = Math.Asin(sin);
            // Trace: deltaX -1 and deltaY 1 give asin(0.707) = π/4, and the last branch returns
            // 3π/4. deltaX 1 and deltaY -1 give -π/4, and the second branch returns 7π/4.
            if (deltaX >= 0 && deltaY >= 0) return angle;
            else if (deltaX >= 0 && deltaY < 0) return 2 * Math.PI + angle;
            else return Math.PI - angle;
        }
        /// <summary>
        /// 获取要确定能够涵盖集合中的所有点的最小尺寸矩形窗。
        /// </summary>
        /// <param name="points">同一坐标系中的一组坐标点。</param>
        /// <returns>一个<see cref="Drawing.Rectangle"/>结构，表示能容纳<paramref name="points"/>中所有对象的最小矩形。如果<paramref name="points"/>为空或者<paramref name="points"/>的元素数为零，则此方法返回<see cref="Rectangle.Empty"/>.</returns>
        public static Rectangle GetBound(this IList<Point> points)
        {
            if (points == null || points.Count == 0) return Rectangle.Empty;
            else
            {
                Point first = points[0];
                // Both extremes start at the first point, so a single point yields a 1 by 1
                // rectangle.
                int maxX = points[0].X, minX = first.X, maxY = first.Y, minY = first.Y;
                for (int i = 1; i < points.Count; i++)
                {
                    // A value that raises the maximum cannot also lower the minimum, because the
                    // minimum never exceeds the maximum. That is why each axis checks the minimum
                    // only when the maximum did not change.
                    var cur = points[i];
                    //x=>bounds X
                    if (maxX < cur.X) maxX = cur.X;
                    else if (minX > cur.X) minX = cur.X;
                    //Y=>bounds Y
                    if (maxY < cur.Y) maxY = cur.Y;
                    else if (minY > cur.Y) minY = cur.Y;
                }
                // Width and height add one so that both extreme coordinates lie inside: points
                // (2,3) and (5,4) give Rectangle(2,3,4,2).
                return new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
            }
        }
        /// <summary>
        /// 获取一个<see cref="DateTime"/>结构，它表示最近的整点时间。
        /// </summary>
        /// <param name="dateTime">Ignored.</param>
        /// <returns>An instance of </returns>
        public static DateTime NextSharpClock(this DateTime dateTime)
        {
            // The argument is not read; the result comes from the current local time, so both
            // 14:37 and 14:00 give 15:00.
            var sysTime = DateTime.Now;
            // At hour 23, an hour of 24 would not be valid for the DateTime constructor. So this
            // builds midnight of today and adds a day, which also rolls over the month and year.
            if (sysTime.Hour == 23) return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0,0,0).AddDays(1);
            else return new DateTime(sysTime.Year, sysTime.Month, sysTime.Day, sysTime.Hour + 1, 0, 0);
        }
        /// <summary>
        /// 清空此列表中的所有元素，并保留前N个元素。
        /// </summary>
        /// <typeparam name="T">列表元素的类型。</typeparam>
        /// <param name="list">要清空的进行的列表。</param>
        /// <param name="count">要进行保留的元素个数。</param>
        public static void ClearWhilePreseving<T>(this List<T> list, int count)
        {
            // Clamping means a count above the list size keeps every element.
            count = Math.Min(list.Count, count);
            // Elements are copied into a separate array before Clear, because Clear empties the
            // list they are read from.
            T[] t = new T[count];
            for (int i = 0; i < count; i++)
            {
                t[i] = list[i];
            }
            list.Clear();
            list.AddRange(t);
        }
        /// <summary>
        /// 清空此列表中的所有元素，并保留后N个元素。
        /// </summary>
        /// <typeparam name="T">列表元素的类型。</typeparam>
        /// <param name="list">要清空的进行的列表。</param>
        /// <param name="count">要进行保留的元素个数。</param>
        public static void ClearWhilePresevingLast<T>(this List<T> list, int count)
        {
            // Trace for a 5-element list and count 2: the array gets length 2, count becomes the
            // start index 3, and indices 3 and 4 are copied.
            count = Math.Min(list.Count, count);
            T[] t = new T[count];
            count = list.Count - count;
            for (int i = count, j = 0; i < list.Count; i++, j++)
            {
                t[j] = list[i];
            }
            list.Clear();
            list.AddRange(t);
        }

        /// <summary>
        /// 获取一个<see cref="DateTime"/>结构，它表示最近的整点时间。
        /// </summary>
        /// <param name="dateTime">Ignored.</param>
        /// <returns>An instance of </returns>
        public static DateTime PreviousSharpClock(this DateTime dateTime)
        {
            // Truncates the current local time to its hour, so 14:37 gives 14:00; the argument is
            // not read.
            var sysTime = DateTime.Now;
            return new DateTime(sysTime.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);
        }
        public static void ClearCheck(this System.Windows.Forms.ToolStripItemCollection items)
        {
            foreach (var item in items)
            {
                // The exact type comparison unchecks only ToolStripMenuItem itself, leaving
                // separators, other item kinds and subclasses unchanged.
                if (item.GetType() == typeof(System.Windows.Forms.ToolStripMenuItem)) ((System.Windows.Forms.ToolStripMenuItem)item).Checked = false;
            }
        }
        /// <summary>
        /// Stopping and then starting restarts the interval from zero, which postpones the next
        /// Elapsed event by a full interval.
        /// </summary>
        public static void Reset(this Timer timer)
        {
            timer.Stop();
            timer.Start();
        }
        /// <summary>
        /// Performs the same restart for the Windows Forms timer and its Tick event.
        /// </summary>
        public static void Reset(this System.Windows.Forms.Timer timer)
        {
            timer.Stop();
            timer.Start();
        }
        
    }
}
