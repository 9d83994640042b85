/*
 * Holds one part of speech and its list of explanation strings for a language, stored in a stream
 * right after the base unit's own data and rendered as numbered plain text. The stream constructor
 * must read the fields in the same order SaveToStream writes them.
 */
using System.IO;
namespace System.Text.NaturalLanguage
{
	/// <summary>
	/// 释义集
	/// </summary>
	public class ExplanationSet : ExtendableUnit
	{
		/// <summary>
		/// 语种
		/// </summary>
		public ExplanationSet(NaturalLanguages language)
		{
            Language = language;

		}
        #region .Ctor
        public ExplanationSet(Stream stream) : base(stream)
        {
            // The base constructor has already read its data, so the part of speech and then the
            // string list follow, matching SaveToStream.
            PartOfSpeech = StreamEx.ReadString(stream);
            Explanations = StreamEx.ReadStringList(stream);
        }
        #endregion
		/// <summary>
		/// 词性
		/// </summary>
		public string PartOfSpeech
		{
			get;
			set;
		}		
		/// <summary>
		/// 解释
		/// </summary>
		public string[] Explanations
		{
			get;
			set;
		}

        public override void SaveToStream(Stream stream)
        {
            base.SaveToStream(stream);
            StreamEx.WriteString(stream, PartOfSpeech);
            StreamEx.WriteStringList(stream, Explanations);
        }
        public virtual void ToString(StringBuilder stringBuilder)
        {
            stringBuilder.AppendLine(Language.ToString());
            stringBuilder.AppendLine(PartOfSpeech);
            for (int i = 0; i < Explanations.Length; i++)
            {
                // Numbering starts at 1, so two explanations print as "1. a" and "2. b", each on
                // its own line.
                stringBuilder.AppendFormat("{0}. {1}", i + 1, Explanations[i]);
                stringBuilder.AppendLine();
            }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }
	}
}
