/*
 * Extends Word with an array of CollocationSet. The array is read and written after all of Word's
 * fields, and having any collocations adds 0.1 to completeness.
 */
using System.IO;
namespace System.Text.NaturalLanguage
{
    /// <summary>
    /// 代表高级词义条目
    /// </summary>
    public class AdvancedWord:Word
    {
        public AdvancedWord(string word) : base(word){ }
        public AdvancedWord(Stream stream) : base(stream)
        {
            // A count of zero or less leaves Collocations null. SaveToStream writes a null array
            // back as 0, so null survives a round trip.
            int length = stream.ReadInt32();
            if (length > 0)
            {
                Collocations = new CollocationSet[length];
                for (int i = 0; i < length; i++)
                {
                    Collocations[i] = new CollocationSet(stream);
                }
            }
        }
        public CollocationSet[] Collocations { get; set; }

        #region 重写的方法
        public override void SaveToStream(System.IO.Stream stream)
        {
            // The order must mirror the stream constructor: base fields first, then the count,
            // then each set.
            base.SaveToStream(stream);
            if (Collocations == null)
                stream.WriteInt32(0);
            else
            {
                stream.WriteInt32(Collocations.Length);
                foreach (var item in Collocations)
                    item.SaveToStream(stream);
            }
        }
        protected override double GetCompleteness()
        {
            // For example, a base score of 0.5 becomes 0.6; Word.Completeness clamps the total to
            // 1.
            return base.GetCompleteness() + (Collocations == null || Collocations.Length==0 ? 0 : 0.1);
        }
        #endregion
    }
}
