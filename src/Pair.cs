/*
 * Gives Pair read-write access to the two values held by PairValueBase, and adds Range<int>
 * helpers for a random pick and for writing or reading both bounds.
 */
using System.IO;

namespace System
{
	/// <summary>
	/// 表示一组键值对。提供对该组键值对的基本操作。
	/// </summary>
	public class Pair<T1, T2> : PairValueBase<T1, T2>
	{
		public Pair(T1 value1, T2 value2)
			: base(value1, value2)
		{
		}

		public T1 Value1
		{
			get
			{
				return this._value1;
			}
			set
			{
				this._value1 = value;
			}
		}

		public T2 Value2
		{
			get
			{
				return this._value2;
			}
			set
			{
				this._value2 = value;
			}
		}
	}

	public static class PairExtension
	{
		public static int Next(this Range<int> range, bool includeLowerBound = true, bool includeUpperBound = true)
		{
			int min = includeLowerBound ? range.LowerBound : range.LowerBound + 1;
			// An included upper bound is passed as UpperBound + 1, so Range 1..5 calls Next(1, 6),
			// and excluding both bounds calls Next(2, 5).
			int max = includeUpperBound ? range.UpperBound + 1 : range.UpperBound;
			return RandomEx.GetRandom().Next(min, max);
		}

		public static void WriteInt32Range(this IO.Stream stream, Range<int> range)
		{
			stream.WriteInt32(range.LowerBound);
			stream.WriteInt32(range.UpperBound);
		}

		public static Range<int> ReadInt32Range(this IO.Stream stream)
		{
			// C# evaluates arguments left to right, so the lower bound is read first, matching
			// WriteInt32Range.
			return new Range<int>(stream.ReadInt32(), stream.ReadInt32());
		}
	}
}
