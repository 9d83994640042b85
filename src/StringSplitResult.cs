/*
 * One piece of a split string together with the separator that ended it, where separator 0 means
 * there is none. Equality and hashing use both the text and the separator.
 */
using System.Net.Sockets;
using System.Threading.Model;
using System.Xml.Serialization;

namespace System
{
    /// <summary>
    /// 由 System.String.SplitEx 返回的类型，表示拆分后的结果。
    /// </summary>
    public class StringSplitResult
    {
        string _text;
        char _separator;

        public string Text { get { return _text; } }
        public char Separator { get { return _separator; } }

        internal StringSplitResult(string text)
            : this(text, (char)0)
        {
        }

        internal StringSplitResult(string text, char separator)
        {
            _text = text;
            _separator = separator;
        }

        //重写 ToString() 方法，在拆分结果中包含拆分符本身
        public override string ToString()
        {
            // For example, "ab" with ',' prints as "ab,", while separator 0 prints only "ab".
            if (_separator == 0)
                return _text;
            else
                return _text + _separator;
        }

        //为了使 HashTable 类能正确处理同名内容的拆分结果，故必须重载 GetHashCode() 方法。
        public override int GetHashCode()
        {
            // The text hash is shifted left 16 bits, which loses its upper half, and is ORed with
            // the separator's hash masked to 16 bits. Equal text with different separators
            // therefore differs in the low bits.
            return (_text.GetHashCode() << 16) | ((_separator.GetHashCode()) & (0xffff));
        }

        //重载 Equals() 方法，是的就算拆分结果同名，也不是 Equals 的。
        public override bool Equals(object obj)
        {
            var sr = obj as StringSplitResult;
            if (sr == null)
                return false;
            // Two results are equal only when both their text and their separator match.
            return _text == sr._text && _separator == sr._separator;
        }
    }
}
