using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.NaturalLanguage;
using Xunit;

namespace Tests
{
    public class NaturalLanguageTests
    {
        /// <summary>
        /// Shared fixture: one phonetic symbol, one synonym and a single Chinese explanation set
        /// holding two meanings, so the explanation is reached as Explanations[0][0].
        /// </summary>
        static Word Run()
        {
            var zh = new ExplanationSet(NaturalLanguages.Chinese) { PartOfSpeech = "v.", Explanations = new[] { "跑", "经营" } };
            return new Word("run") { PhoneticSymbols = new[] { "rʌn" }, Synonyms = new[] { "sprint" }, Explanations = new[] { new[] { zh } } };
        }

        [Fact]
        public void WordSavedAndReadBack()
        {
            var ms = new MemoryStream();
            Run().SaveToStream(ms);
            // Writing leaves the position at the end, so the stream has to be rewound before the
            // Word constructor can read it.
            ms.SeekToBegin();
            var word = new Word(ms);
            Assert.Equal("run", word.Text);
            Assert.Equal(new[] { "rʌn" }, word.PhoneticSymbols);
            Assert.Equal("v.", word.Explanations[0][0].PartOfSpeech);
            Assert.Equal(NaturalLanguages.Chinese, word.Explanations[0][0].Language);
            // The carriage returns are stripped so the expected text holds with either platform
            // newline.
            Assert.Equal("Chinese\nv.\n1. 跑\n2. 经营\n", word.Explanations[0][0].ToString().Replace("\r", ""));
            Assert.Equal(0.205, word.Completeness, 6);
            Assert.Equal(19, word.GetEstimatedDifficulty());
            Assert.True(word.Equals("run"));
            // The position ending exactly at the length shows the reader consumed every byte the
            // writer produced and no more.
            Assert.Equal(ms.Length, ms.Position);
        }

        [Fact]
        public void AdvancedWordKeepsCollocationsThroughTheBaseLayout()
        {
            var set = new CollocationSet { CollocationType = "verb", Language = NaturalLanguages.English };
            set.Add("run out");
            var word = new AdvancedWord("run") { Collocations = new[] { set } };
            var ms = new MemoryStream();
            // The set is saved through its base type and must still read back as a CollocationSet,
            // ending exactly where the word's bytes begin.
            ExtendableUnit unit = set;
            unit.SaveToStream(ms);
            word.SaveToStream(ms);
            ms.SeekToBegin();
            Assert.Equal("verb\nrun out\n", new CollocationSet(ms).ToString().Replace("\r", ""));
            var back = new AdvancedWord(ms);
            // Builds the stored layout by hand: language, a null string list, an Int32 zero, the
            // collocation type, a count of 1, the collocation text, then a list of three ints.
            var stored = new MemoryStream();
            stored.WriteInt32((int)NaturalLanguages.English);
            stored.WriteStringList(null);
            stored.WriteInt32(0);
            stored.WriteString("verb");
            stored.WriteInt32(1);
            stored.WriteString("run out");
            stored.WriteList(new[] { 4, 7, 9 }, WritingMode.New, true);
            stored.SeekToBegin();
            // The three ints of that list show up as "3 sentences" after the collocation.
            Assert.Equal("verb\nrun out: 3 sentences\n", new CollocationSet(stored).ToString().Replace("\r", ""));
            Assert.Equal(NaturalLanguages.English, back.Collocations[0].Language);
            Assert.Equal(0.1, back.Completeness, 6);
        }

        /// <summary>
        /// Factory the library uses to rebuild stored entries; it always creates
        /// BilinguialSentence, which is what makes the casts below valid.
        /// </summary>
        static Sentence Read(Stream s) { return new BilinguialSentence(s); }
        static BilinguialSentence Bi(string text, string translation = null) { return new BilinguialSentence(text, NaturalLanguages.English) { Translation = translation }; }

        [Fact]
        public void SentenceLibrarySavedAndReopened()
        {
            var host = new MemoryStream();
            var lib = new SentenceLibrary(host, Read);
            var bi = Bi("I run.", "我跑。");
            bi.BilinguialMappings.Add(new SegmentMapping { OriginalStartPosition = 2, OriginalEndPosition = 5, MappingStartPosition = 1, MappingEndPosition = 2 });
            lib.Add(new List<Sentence> { Bi("We walk."), bi, Bi("Go.") });
            // With false as the second argument, text already in the library is rejected instead
            // of merged.
            Assert.Throws<InvalidOperationException>(() => lib.Add(Bi("We walk."), false));
            Assert.True(lib.RepetitionCheck());
            lib.Save();
            var word = Run();
            word.AddSentences(new[] { lib[0], lib[1] });

            // A second library opened on the same host stream sees only what Save wrote.
            var reopened = new SentenceLibrary(host, Read);
            Assert.Equal(3, reopened.Count);
            // The word's links were made against the first library instance and must still resolve
            // against the reopened one.
            Assert.Equal(new[] { "We walk.", "I run." }, word.GetSentences(reopened).Select(s => s.Text));
            var back = (BilinguialSentence)reopened[1];
            Assert.Equal("我跑。", back.Translation);
            Assert.Equal(5, back.BilinguialMappings[0].OriginalEndPosition);
            // A sentence saved with no mappings reads back as an empty list, not null.
            Assert.Empty(((BilinguialSentence)reopened[2]).BilinguialMappings);

            // Texts already stored are merged by text, so of these three adds only "New one."
            // grows the count, from 3 to 4; IDs run 0 to 2 before it, so it gets 3.
            reopened.Add(Bi("I run.", "我在跑步，跑得很快。"));
            reopened.Add(Bi("We walk.", "x"));
            reopened.Add(Bi("New one."));
            reopened.Save();
            var third = new SentenceLibrary(host, Read);
            Assert.Equal(4, third.Count);
            Assert.Equal("我在跑步，跑得很快。", ((BilinguialSentence)third[1]).Translation);
            Assert.Equal("New one.", third[3].Text);
            Assert.Equal(3, third[3].ID);
        }

        [Fact]
        public void SentencesCompareByText()
        {
            var s = new Sentence("a", NaturalLanguages.English);
            Assert.True(s.Equals("a"));
            Assert.False(s.Equals((string)null));
            // A null text with a non-string argument still compares unequal instead of throwing.
            Assert.False(new Sentence(null, NaturalLanguages.English).Equals(5));
            // s was never added to a library, and AddSentence throws for it.
            Assert.Throws<InvalidOperationException>(() => Run().AddSentence(s));
            // Only checks that updating a plain Sentence from a bilingual one does not throw.
            Bi("a", "b").UpdateTo(s);
        }

        [Fact]
        public void WordListsAreShipped()
        {
            // msword.dat must sit next to the assembly; opening it fails the test when it is not
            // shipped.
            using (new FileStream(Path.Combine(Path.GetDirectoryName(typeof(WordLists).Assembly.Location), "msword.dat"), FileMode.Open, FileAccess.Read))
                Assert.Contains("the", WordLists.EasyWords);
            Assert.NotEmpty(WordLists.IntermediateWords);
            Assert.NotEmpty(WordLists.DifficultWords);
            Assert.NotEmpty(WordLists.HardWords);
        }

        [Fact]
        public void WordsOfEnglishAndChinese()
        {
            // Punctuation is dropped while the apostrophe inside "Don't" and the digit run are
            // kept whole.
            Assert.Equal(new[] { "Don't", "run", "2", "miles" }, "Don't run, 2 miles!".GetWords(NaturalLanguages.English));
            var dict = Path.GetTempFileName();
            File.WriteAllText(dict, "自然语言\n");
            // The dictionary file holds one entry, and the import is expected to return 1.
            Assert.Equal(1, NLEx.ICTCLAS_ImportUserDict(dict));
            // The imported word stays one token, the space is dropped, the Latin-digit run stays
            // whole and the full stop is its own token.
            Assert.Equal(new[] { "我", "爱", "自然语言", "abc123", "。" }, "我爱自然语言 abc123。".GetWords(NaturalLanguages.Chinese));
            var src = Path.GetTempFileName();
            var dest = Path.GetTempFileName();
            File.WriteAllText(src, "我爱abc");
            Assert.True(NLEx.ICTCLAS_FileProcessEx(src, dest));
            // Tokens come out separated by single spaces with no trailing newline.
            Assert.Equal("我 爱 abc", File.ReadAllText(dest));
        }
    }
}
