/*
 * Holds one value of type T tied to a position in a stream, reading it from there and writing it
 * back only after Update has marked it changed. A position of -1 means the value has no place in
 * the stream yet; the first save appends it at the end and records that offset, so later saves
 * overwrite the same spot. Callers pass the read and write delegates, which decide the byte
 * format.
 */
using System.IO;
namespace System.Collections.Generic.Specialized
{
    public class ValueInStream<T>
    {
        public ValueInStream()
        {
            // -1 is the "not yet stored" marker that SaveValue checks to append instead of seek.
            this._position = -1;
        }

        /// <summary>
        /// 지정 위치의 데이터를 가져오는 새로운 인스턴스를 만듭니다.
        /// </summary>
        /// <param name="position">가져올 값의 위치</param>
        public ValueInStream(long position)
        {
            this._position = position;
        }

        /// <summary>
        /// 지정 위치의 데이터를 가져오는 새로운 인스턴스를 만듭니다.
        /// 또한 값을 추가합니다.
        /// </summary>
        /// <param name="position">가져올 값의 위치</param>
        public ValueInStream(long position, T value)
            : this(position)
        {
            // The changed flag stays false here, so SaveValue writes nothing until Update is
            // called.
            this._value = value;
        }

        long _position;
        T _value;
        bool _updated;

        public void Update(T value)
        {
            this._value = value;
            _updated = true;
        }

        public void LoadValue(Stream stream, Func<Stream, T> readValue)
        {
            stream.SeekTo(this._position);
            this._value = readValue(stream);
            // Clearing the flag means a save straight after a load writes nothing.
            _updated = false;
        }

        public void SaveValue(Stream stream, Action<Stream, T> writeValue)
        {
            if (_updated)
            {
                if (_position == -1)
                {
                    // The length is taken before seeking to the end, so it is the offset where
                    // this value's bytes begin.
                    this._position = stream.Length;
                    stream.SeekToEnd();
                }
                else
                {
                    stream.SeekTo(this._position);
                }
                writeValue(stream, this._value);
            }
        }
    }
}
