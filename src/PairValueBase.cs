namespace System
{
    /// <summary>
    /// The two values that Pair and its kin hold.
    /// </summary>
    public abstract class PairValueBase<T1, T2>
    {
        protected T1 _value1;
        protected T2 _value2;

        protected PairValueBase(T1 value1, T2 value2)
        {
            _value1 = value1;
            _value2 = value2;
        }
    }

    /// <summary>
    /// A pair of two values of the same type.
    /// </summary>
    public class Pair<T> : Pair<T, T>
    {
        public Pair(T value1, T value2)
            : base(value1, value2)
        {
        }
    }

    /// <summary>
    /// A range from LowerBound to UpperBound, both included.
    /// </summary>
    public class Range<T>
    {
        public Range(T lowerBound, T upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public T LowerBound { get; set; }
        public T UpperBound { get; set; }
    }
}
