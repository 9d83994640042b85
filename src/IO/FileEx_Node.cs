using System.Collections.Generic;
using System.IO;

namespace System.IO
{
    internal class _frinfo
    {
        internal _frinfo _prevStatus;
        internal long _endPosition;//下一个元素位置
        internal long _currPosition;//当前元素位置
        internal int _blockLen;//块的实际长度
        internal long _blockStart;//块的开始位置
        internal ushort _autoalloc;//是否自动分配
        internal ulong _tag;//标记
        //自数据块的开始,分别存储历史记录位置信息、当前记录位置信息、下一数据块记录位置信息的高4位,及共存储块长度信息的字节数的低4位
        internal byte _bytesFor;

        /// <summary>
        /// Header size in bytes: three positions of bytesForPosition bytes, a length of
        /// bytesForLength bytes, 8 for the tag, 2 for the allocation flag and 1 for the width byte.
        /// For example, bytesForPosition=5 and bytesForLength=3 gives 15+3+11=29.
        /// </summary>
        internal byte _size(byte bytesForPosition, byte bytesForLength)
        {
            return (byte)(bytesForPosition + bytesForPosition + bytesForPosition + bytesForLength + 8 + 2 + 1);
        }
        internal _frinfo(Stream stream)
        {
            _bytesFor = (byte)stream.ReadByte();
            // High nibble is the byte width of each position, low nibble the width of the length.
            byte bytesForPosition = (byte)((_bytesFor & 0xF0) >> 4);
            byte bytesForLength = (byte)(_bytesFor & 0x0F);
            _endPosition = stream.ReadInt64(bytesForPosition);
            _currPosition = stream.ReadInt64(bytesForPosition);
            _blockStart = stream.ReadInt64(bytesForPosition);
            _blockLen = stream.ReadInt32(bytesForLength);
            _autoalloc = stream.ReadUInt16();
            _tag = stream.ReadUInt64();
        }
        public _frinfo()
        {
        }
        internal static ulong _getTag(Stream stream)
        {
            byte _bytesFor = (byte)stream.ReadByte();
            byte bytesForPosition = (byte)((_bytesFor & 0xF0) >> 4);
            byte bytesForLength = (byte)(_bytesFor & 0x0F);
            // Skips the three positions, the length and the 2-byte flag to reach the tag. It must
            // follow the field order of _write.
            stream.SeekForward(bytesForPosition + bytesForPosition + bytesForPosition + bytesForLength + 2);
            return stream.ReadUInt64();
        }
        internal void _write(Stream stream, byte bytesForPosition, byte bytesForLength)
        {
            // bytesForPosition and bytesForLength must equal the nibbles of _bytesFor, or reading
            // the header back misaligns.
            stream.WriteByte(_bytesFor);
            stream.WriteInt64(_endPosition, bytesForPosition);
            stream.WriteInt64(_currPosition, bytesForPosition);
            stream.WriteInt64(_blockStart, bytesForPosition);
            stream.WriteInt32(_blockLen, bytesForLength);
            stream.WriteUInt16(_autoalloc);
            stream.WriteUInt64(_tag);
        }
    }
    internal class _rinfo<TTag>
    {
        internal long _totalLength;//总长
        internal int _sectionLength;//节长
        internal List<long> _list;
        internal bool _infoModified1;
        internal bool _infoModified2;
        internal int _metaNum;//只用于计算
        internal TTag _obj;
    }
}
