/*
 * A word entry holds its text, pronunciations, inflections, a jagged array of ExplanationSet,
 * synonym, antonym and similar-word lists, and a list of example-sentence ids. The stream
 * constructor and SaveToStream use the same field order after ExtendableUnit's fields. Each
 * explanation slot carries a 1/0 marker so that null slots survive a round trip. Sentences are
 * kept only as ids, added through AddSentence and looked up in a SentenceLibrary by GetSentences.
 * Equality and hashing depend on Text alone.
 */
using System.Collections.Generic;
using System.IO;

namespace System.Text.NaturalLanguage
{
    /// <summary>
    /// 代表自然语言中的词义条目
    /// </summary>
    public class Word : ExtendableUnit
    {

        /// <summary>
        /// 创建词义
        /// </summary>
        /// <param name="word">词义的字符串</param>
        public Word(string word)
        {
            Text = word;
            // This constructor reads no stream, so Language, Tags, Remarks and all arrays stay at
            // their defaults (null arrays).
            _senIDs = new List<int>();
        }

        /// <summary>
        /// 从流创建词义
        /// </summary>
        /// <param name="stream">从中读取词义的流</param>
        public Word(IO.Stream stream) : base(stream)
        {
            // The list must exist before ReadList fills it at the end of the read sequence.
            _senIDs = new List<int>();
            Text = stream.ReadString(true);
            PhoneticSymbols = stream.ReadStringList(true);
            Inflections = stream.ReadStringList(true);
            int length = stream.ReadInt32();
            if(length>0)
            {
                // The outer count gives the number of rows, and each row has its own count. A row
                // whose count is 0 stays null, matching SaveToStream, which writes 0 for a null
                // row. A non-null empty row is also written as 0 and so reads back as null.
                Explanations = new ExplanationSet[length][];
                for (int i = 0; i < length; i++)
                {
                    int len = stream.ReadInt32();
                    if(len>0)
                    {
                        Explanations[i] = new ExplanationSet[len];
                        for (int j = 0; j < len; j++)
                        {
                           // A marker of 1 means an ExplanationSet follows. Any other value leaves
                           // the slot null with nothing more to read.
                           if(stream.ReadInt32()==1)
                               Explanations[i][j] = new ExplanationSet(stream);
                        }
                    }
                }
            }
            Synonyms = stream.ReadStringList(true);
            Antoyms = stream.ReadStringList(true);
            SimilarWords = stream.ReadStringList(true);
            stream.ReadList(_senIDs, true);
        }
        /// <summary>
        /// 获取或设置词的字符串
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 获取或设置发音
        /// </summary>
        public string[] PhoneticSymbols { get; set; }
        /// <summary>
        /// 获取或设置变形
        /// </summary>
        public string[] Inflections { get; set; }

        /// <summary>
        /// 获取或设置中文解释
        /// </summary>
        public ExplanationSet[][] Explanations { get; set; }


        public string[] Synonyms { get; set; }
        public string[] Antoyms { get; set; }
        public string[] SimilarWords { get; set; }

        #region 操作方法
        /// <summary>
        /// 获取预估难度
        /// </summary>
        /// <returns></returns>
        public virtual double GetEstimatedDifficulty()
        {
            // More sentences give a lower score. With 10 sentences, 50/10=5 is capped at 3, giving
            // 19. With 25 sentences, 50/25=2 gives 16. With 100 sentences, 0.5 gives 11.5. With
            // none, 50f/0 is float infinity, the cap applies, and the result is 19.
            return 10 + 3 * Math.Min(3, 50f / _senIDs.Count);
        }

        /// <summary>
        /// 获取完整度，取值范围[0,1]
        /// </summary>
        public double Completeness 
        { 
            get 
            { 
                // Clamped because overrides can push the raw score past 1; AdvancedWord, for
                // example, adds 0.1.
                return Math.Max(0,Math.Min(1,GetCompleteness()));
            } 
        }

        /// <summary>
        /// 获取完整度
        /// </summary>
        /// <returns>完整度</returns>
        protected virtual double GetCompleteness()
        {
            // Word's own parts add up to at most 0.7 (0.05+0.05+0.2+0.08+0.02+0.05+0.25).
            double p = 0;
            if (string.IsNullOrEmpty(Text))
                return 0;
            // Each pronunciation gives 0.025, up to 0.05: one gives 0.025, two or more give 0.05,
            // and an empty array gives 0.
            p += PhoneticSymbols == null ? 0 : Math.Min(0.05, PhoneticSymbols.Length*0.025);
            p += Inflections == null || Inflections.Length==0 ? 0 : 0.05;
            // Counts rows even if they are null: one row gives 0.1, and two or more give 0.2.
            p += Explanations == null ? 0 : Math.Min(0.2,Explanations.Length*0.1);
            p += Synonyms == null || Synonyms.Length==0 ? 0 : 0.08;
            p += Antoyms == null || Antoyms.Length == 0 ? 0 : 0.02;
            p += SimilarWords == null || SimilarWords.Length == 0 ? 0 : 0.05;
            // Having any example sentence is the largest single part, at 0.25.
            p += _senIDs == null || _senIDs.Count==0 ? 0 : 0.25;
            return p;
        }

        /// <summary>
        /// 获取该词义条目使用的例句
        /// </summary>
        /// <param name="library">例句库</param>
        /// <returns>例句数组</returns>
        public Sentence[] GetSentences(SentenceLibrary library)
        {
            int length = _senIDs.Count;
            // Returns null, not an empty array, when no sentences are recorded.
            if (length == 0)
                return null;
            var r = new Sentence[length];
            for (int i = 0; i < length; i++)
            {
                // Each stored id is looked up with the library's indexer, in the order the ids
                // were added.
                r[i] = library[_senIDs[i]];
            }
            return r;
        }
        public override void SaveToStream(IO.Stream stream)
        {
            base.SaveToStream(stream);
            stream.WriteString(Text);
            stream.WriteStringList(PhoneticSymbols, true);
            stream.WriteStringList(Inflections, true);
            // Writes the row count, then for each row either 0 (null row) or its length followed
            // by one marker per slot: 0 for null, or 1 followed by the set.
            int length = Explanations == null ? 0 : Explanations.Length;
            stream.WriteInt32(length);
            if (Explanations != null)
            foreach (var item in Explanations)
            {
                if(item==null)
                    stream.WriteInt32(0);
                else
                {
                    int len=item.Length;
                    stream.WriteInt32(len);
                    foreach (var i in item)
                    {
                        if(i==null)
                            stream.WriteInt32(0);
                        else
                        {
                            stream.WriteInt32(1);
                            i.SaveToStream(stream);
                        }
                    }
                }
            }
            stream.WriteStringList(Synonyms, true);
            stream.WriteStringList(Antoyms, true);
            stream.WriteStringList(SimilarWords, true);
            stream.WriteList(_senIDs,IO.WritingMode.New,true);
        }
        /// <summary>
        /// Ids of example sentences. AddSentence keeps each id at most once, but ReadList fills the
        /// list straight from the stream.
        /// </summary>
        internal List<int> _senIDs;
        /// <summary>
        /// 向词义条目中添加例句
        /// </summary>
        /// <param name="sentence">被添加的例句</param>
        public void AddSentence(Sentence sentence)
        {
            // A sentence with a negative _id is rejected with InvalidOperationException. An id
            // already present is skipped, using a linear Contains search.
            if (sentence._id < 0)
                throw new InvalidOperationException(System_Extension_Library.System.Text.NaturalLanguage.System_Text_NaturalLanguage_Resources.ERR_SentenceLibrary_InvalidID);
            if (!_senIDs.Contains(sentence._id))
                _senIDs.Add(sentence._id);
        }

        /// <summary>
        /// 向词义条目中添加一组例句
        /// </summary>
        /// <param name="sentences">被添加的例句组成的列表</param>
        public void AddSentences(IList<Sentence> sentences)
        {
            // Adds one at a time through AddSentence, so an invalid sentence throws partway and
            // leaves the earlier ones added.
            for (int i = 0; i < sentences.Count; i++)
            {
                this.AddSentence(sentences[i]);
            }
        }
        /// <summary>
        /// 获取该词义条目中使用的例句个数
        /// </summary>
        public int SentenceCount { get { return _senIDs.Count; } }
        #endregion
        #region 重写或实现的方法
        /// <summary>
        /// 返回该类型的哈希码
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses Text alone, consistent with Equals, which compares Text only.
            return Text.GetHashCode();
        }
        /// <summary>
        /// 判断该类型的实例是否与另一个实例相等
        /// </summary>
        /// <param name="obj">被判断的实例</param>
        /// <returns>当被测对象与该实例相等时返回真，否则返回假</returns>
        public override bool Equals(object obj)
        {
            // A Word equals another Word with the same Text, or a string equal to Text, compared
            // with string ==.
            var a = obj as Word;
             if (a != null)
                return a.Text == Text;
            var b = obj as string;
            return b != null && b == Text;
        }
        #endregion
    }
}
