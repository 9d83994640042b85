/*
 * Abstract base for stream-serialised language entries. It reads and writes Language as an int,
 * then Remarks as a string list, then a count followed by that many ints for Tags, in the same
 * order both ways.
 */
using System.IO;

namespace System.Text.NaturalLanguage
{
    /// <summary>
    /// 表示可扩展的自然语言条目
    /// </summary>
    public abstract class ExtendableUnit 
    {
        protected ExtendableUnit()
        {
        }

        /// <summary>
        /// Subclasses call this first, so the stream is past these fields before their own reads
        /// begin.
        /// </summary>
        public ExtendableUnit(IO.Stream stream)
        {
            Language = (NaturalLanguages)stream.ReadInt32();
            Remarks = stream.ReadStringList(true);
            int length = stream.ReadInt32();
            // A count of zero or less leaves Tags null.
            if (length > 0)
                Tags = stream.ReadInt32s(length);
        }
        public NaturalLanguages Language { get; set; }
        protected int[] Tags { get; set; }
        protected string[] Remarks { get; set; }

        public virtual void SaveToStream(IO.Stream stream)
        {
            stream.WriteInt32((int)Language);
            stream.WriteStringList(Remarks, true);
            stream.WriteInt32(Tags == null ? 0 : Tags.Length);
            stream.WriteInt32s(Tags, 0);
        }
    }
}
