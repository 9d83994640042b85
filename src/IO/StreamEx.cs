using System.Collections.Generic;
using System.IO.Compression;
using System.Text;

namespace System.IO.Compression
{
    /// <summary>
    /// How the bytes of a string are packed by <see cref="System.IO.StreamEx.WriteString(Stream, string, Encoding, ByteCompressionMethods, bool, bool)"/>.
    /// </summary>
    public enum ByteCompressionMethods : byte
    {
        None = 0,
        Deflate = 1,
        GZip = 2
    }
}

namespace System.IO
{
    /// <summary>
    /// Check codes written before a block by WriteCheckCode and verified by Check.
    /// </summary>
    public static class IOCheckCodes
    {
        public const byte Common = 1;
    }

    public enum WritingMode
    {
        /// <summary>
        /// Writes a new block at the current position.
        /// </summary>
        New
    }

    /// <summary>
    /// The static layout of a stream: the blocks (position, length) that it holds. Read back with
    /// the (Stream) constructor from what SaveToStream wrote.
    /// </summary>
    public class StreamStaticManager
    {
        List<Range<long>> _blocks = new List<Range<long>>();

        public StreamStaticManager(Stream stream)
        {
            stream.Check(IOCheckCodes.Common);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
                _blocks.Add(new Range<long>(stream.ReadInt64(), stream.ReadInt64()));
        }

        public void SaveToStream(Stream stream, WritingMode mode)
        {
            stream.WriteCheckCode(IOCheckCodes.Common);
            stream.WriteInt32(_blocks.Count);
            foreach (var block in _blocks)
            {
                stream.WriteInt64(block.LowerBound);
                stream.WriteInt64(block.UpperBound);
            }
        }
    }

    /// <summary>
    /// Stream extensions: numbers little-endian; a check code is one Int32; a string is its check
    /// code (when asked), an Int32 byte count (-1 for null), the compression method byte, the
    /// code page as Int32 and the bytes; a list is its check code (when asked), an Int32 count
    /// (-1 for null) and its items.
    /// </summary>
    public static class StreamEx
    {
        /// <summary>
        /// Opens a file by name; a relative name is taken from the folder of this assembly.
        /// </summary>
        public static FileStream GetFileStream(string name, FileMode mode, FileAccess access)
        {
            if (!Path.IsPathRooted(name))
                name = Path.Combine(Path.GetDirectoryName(typeof(StreamEx).Assembly.Location), name);
            return new FileStream(name, mode, access);
        }

        #region check codes
        public static void WriteCheckCode(this Stream stream, byte code)
        {
            stream.WriteInt32(code);
        }

        public static void Check(this Stream stream, byte code)
        {
            if (stream.ReadInt32() != code)
                throw new InvalidDataException();
        }
        #endregion

        #region raw bytes
        public static void WriteBytes(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads exactly count bytes; throws EndOfStreamException when the stream ends first.
        /// </summary>
        public static byte[] ReadBytes(this Stream stream, int count)
        {
            var buf = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buf, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return buf;
        }

        /// <summary>
        /// Reads from the current position to the end of the stream.
        /// </summary>
        public static byte[] ReadAllBytes(this Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }
        #endregion

        #region numbers
        public static void WriteInt32(this Stream stream, int value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static int ReadInt32(this Stream stream) { return BitConverter.ToInt32(stream.ReadBytes(4), 0); }
        public static void WriteInt64(this Stream stream, long value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static long ReadInt64(this Stream stream) { return BitConverter.ToInt64(stream.ReadBytes(8), 0); }
        public static void WriteUInt16(this Stream stream, ushort value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static ushort ReadUInt16(this Stream stream) { return BitConverter.ToUInt16(stream.ReadBytes(2), 0); }
        public static void WriteUInt64(this Stream stream, ulong value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static ulong ReadUInt64(this Stream stream) { return BitConverter.ToUInt64(stream.ReadBytes(8), 0); }
        public static void WriteDouble(this Stream stream, double value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static double ReadDouble(this Stream stream) { return BitConverter.ToDouble(stream.ReadBytes(8), 0); }
        public static void WriteFloat(this Stream stream, float value) { stream.WriteBytes(BitConverter.GetBytes(value)); }
        public static float ReadFloat(this Stream stream) { return BitConverter.ToSingle(stream.ReadBytes(4), 0); }
        public static void WriteBoolean(this Stream stream, bool value) { stream.WriteByte(value ? (byte)1 : (byte)0); }
        public static bool ReadBoolean(this Stream stream) { return stream.ReadBytes(1)[0] != 0; }
        public static void WriteDateTime(this Stream stream, DateTime value) { stream.WriteInt64(value.ToBinary()); }
        public static DateTime ReadDateTime(this Stream stream) { return DateTime.FromBinary(stream.ReadInt64()); }

        /// <summary>
        /// Writes the lowest <paramref name="bytes"/> bytes of the value (1 to 8).
        /// </summary>
        public static void WriteInt64(this Stream stream, long value, int bytes)
        {
            stream.Write(BitConverter.GetBytes(value), 0, bytes);
        }

        public static long ReadInt64(this Stream stream, int bytes)
        {
            var buf = new byte[8];
            Array.Copy(stream.ReadBytes(bytes), buf, bytes);
            return BitConverter.ToInt64(buf, 0);
        }

        public static void WriteInt32(this Stream stream, int value, int bytes)
        {
            stream.Write(BitConverter.GetBytes(value), 0, bytes);
        }

        public static int ReadInt32(this Stream stream, int bytes)
        {
            return (int)stream.ReadInt64(bytes);
        }

        /// <summary>
        /// Writes the values from start on (nothing for null), without a count: the reader passes
        /// the count.
        /// </summary>
        public static void WriteInt32s(this Stream stream, int[] values, int start)
        {
            if (values == null) return;
            for (int i = start; i < values.Length; i++)
                stream.WriteInt32(values[i]);
        }

        public static int[] ReadInt32s(this Stream stream, int count)
        {
            var ret = new int[count];
            for (int i = 0; i < count; i++)
                ret[i] = stream.ReadInt32();
            return ret;
        }

        public static void WriteList(this Stream stream, IList<int> list, WritingMode mode, bool validityCheck)
        {
            if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
            stream.WriteInt32(list == null ? 0 : list.Count);
            if (list != null)
                foreach (var n in list)
                    stream.WriteInt32(n);
        }

        /// <summary>
        /// Adds the stored values to the given list.
        /// </summary>
        public static void ReadList(this Stream stream, IList<int> list, bool validityCheck)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
                list.Add(stream.ReadInt32());
        }

        public static void WriteSegmentMapping(this Stream stream, SegmentMapping mapping, bool validityCheck)
        {
            if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
            stream.WriteInt32(mapping.OriginalStartPosition);
            stream.WriteInt32(mapping.OriginalEndPosition);
            stream.WriteInt32(mapping.MappingStartPosition);
            stream.WriteInt32(mapping.MappingEndPosition);
        }

        public static SegmentMapping ReadSegmentMapping(this Stream stream, bool validityCheck)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            return new SegmentMapping()
            {
                OriginalStartPosition = stream.ReadInt32(),
                OriginalEndPosition = stream.ReadInt32(),
                MappingStartPosition = stream.ReadInt32(),
                MappingEndPosition = stream.ReadInt32()
            };
        }
        #endregion

        #region strings
        public static void WriteString(this Stream stream, string value, bool validityCheck)
        {
            stream.WriteString(value, null, ByteCompressionMethods.None, true, validityCheck);
        }

        /// <summary>
        /// Writes a string that ReadString reads back: its encoding (UTF-8 when null) and its
        /// compression are stored with it. The byte count is always written, since a reader
        /// could not find the end of the string without it, whatever haslen says.
        /// </summary>
        public static void WriteString(this Stream stream, string value, Encoding encoding = null, ByteCompressionMethods compress = ByteCompressionMethods.None, bool haslen = true, bool validityCheck = true)
        {
            if (value == null)
            {
                if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
                stream.WriteInt32(-1);
                return;
            }
            stream.WriteString(value, 0, value.Length, encoding, compress, haslen, validityCheck);
        }

        public static void WriteString(this Stream stream, string value, int start, int length, Encoding encoding, ByteCompressionMethods compress, bool haslen, bool validityCheck)
        {
            if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
            encoding = encoding ?? Encoding.UTF8;
            var bytes = encoding.GetBytes(value.ToCharArray(start, length));
            if (compress != ByteCompressionMethods.None)
            {
                var ms = new MemoryStream();
                using (var cs = _compressor(ms, compress, CompressionMode.Compress))
                    cs.Write(bytes, 0, bytes.Length);
                bytes = ms.ToArray();
            }
            stream.WriteInt32(bytes.Length);
            stream.WriteByte((byte)compress);
            stream.WriteInt32(encoding.CodePage);
            stream.WriteBytes(bytes);
        }

        public static string ReadString(this Stream stream)
        {
            return stream.ReadString(true);
        }

        public static string ReadString(this Stream stream, bool validityCheck)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            int len = stream.ReadInt32();
            if (len == -1) return null;
            var compress = (ByteCompressionMethods)stream.ReadBytes(1)[0];
            var encoding = Encoding.GetEncoding(stream.ReadInt32());
            var bytes = stream.ReadBytes(len);
            if (compress != ByteCompressionMethods.None)
            {
                using (var cs = _compressor(new MemoryStream(bytes), compress, CompressionMode.Decompress))
                    bytes = cs.ReadAllBytes();
            }
            return encoding.GetString(bytes);
        }

        static Stream _compressor(Stream stream, ByteCompressionMethods method, CompressionMode mode)
        {
            if (method == ByteCompressionMethods.GZip) return new GZipStream(stream, mode);
            return new DeflateStream(stream, mode);
        }

        public static void WriteStringList(this Stream stream, IList<string> list, bool validityCheck = true)
        {
            if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
            if (list == null)
            {
                stream.WriteInt32(-1);
                return;
            }
            stream.WriteInt32(list.Count);
            foreach (var s in list)
                stream.WriteString(s, false);
        }

        /// <summary>
        /// Writes the items from start on, with a check code; ReadStringList() reads them back.
        /// </summary>
        public static void WriteStringList(this Stream stream, IList<string> list, int start)
        {
            stream.WriteCheckCode(IOCheckCodes.Common);
            stream.WriteInt32(list.Count - start);
            for (int i = start; i < list.Count; i++)
                stream.WriteString(list[i], false);
        }

        public static string[] ReadStringList(this Stream stream, bool validityCheck = true)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            int count = stream.ReadInt32();
            if (count == -1) return null;
            var ret = new string[count];
            for (int i = 0; i < count; i++)
                ret[i] = stream.ReadString(false);
            return ret;
        }

        public static void WriteStringDictionary(this Stream stream, IDictionary<string, string> dict, bool validityCheck)
        {
            if (validityCheck) stream.WriteCheckCode(IOCheckCodes.Common);
            stream.WriteInt32(dict.Count);
            foreach (var pair in dict)
            {
                stream.WriteString(pair.Key, false);
                stream.WriteString(pair.Value, false);
            }
        }

        /// <summary>
        /// Adds the stored pairs to the given dictionary.
        /// </summary>
        public static void ReadStringDictionary(this Stream stream, IDictionary<string, string> dict, bool validityCheck)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
                dict.Add(stream.ReadString(false), stream.ReadString(false));
        }
        #endregion

        #region positions
        public static void SeekTo(this Stream stream, long position) { stream.Seek(position, SeekOrigin.Begin); }
        public static void SeekToBegin(this Stream stream) { stream.Seek(0, SeekOrigin.Begin); }
        public static void SeekToEnd(this Stream stream) { stream.Seek(0, SeekOrigin.End); }
        public static void SeekForward(this Stream stream, long count) { stream.Seek(count, SeekOrigin.Current); }
        public static void SkipInt32(this Stream stream) { stream.SeekForward(4); }
        public static void SkipInt64(this Stream stream) { stream.SeekForward(8); }
        #endregion
    }
}
