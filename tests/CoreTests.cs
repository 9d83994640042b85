using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Analyzing;
using System.Timers;
using System.Threading;
using System.Xml;
using Xunit;
using StringReader = System.Text.Readers.StringReader;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void ArrayEditing()
        {
            var a = new[] { 1, 2, 3 };
            // Insert, AddFirst, AddLast, Append, Sub and Pick return new arrays and leave a
            // unchanged, so a is still { 1, 2, 3 } until Remove.
            Assert.Equal(new[] { 1, 9, 2, 3 }, a.Insert(new[] { 9 }, 1));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, a.AddFirst(0).AddLast(4));
            Assert.Equal(new[] { 1, 2, 3, 7, 8 }, a.Append(new[] { 7, 8 }));
            Assert.Equal(new[] { 2, 3 }, a.Sub(1, 2));
            Assert.Equal(new[] { 3, 1 }, a.Pick(new[] { 2, 0 }));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 3, 1, 2 }.Sort());
            Assert.Equal(2, ((Array)a).IndexOf(3));
            // Remove works in place and keeps the length: { 1, 2, 3 } without index 0 shifts left
            // to { 2, 3, 3 }, and the last slot keeps its old value.
            a.Remove(0);
            Assert.Equal(new[] { 2, 3, 3 }, a);
        }

        [Fact]
        public void RunsBecomeRanges()
        {
            // Consecutive runs collapse into one range each: 1,2,3 becomes 1..3 and 7,8 becomes
            // 7..8.
            var r = new uint[] { 1, 2, 3, 7, 8 }.ToRanges();
            Assert.Equal(new uint[] { 1, 3, 7, 8 }, r.SelectMany(x => new[] { x.LowerBound, x.UpperBound }));
            // Descending input still gives LowerBound <= UpperBound: 9,8,7 becomes 7..9 and the
            // lone 3 becomes 3..3.
            var d = new uint[] { 9, 8, 7, 3 }.ToRangesDesc();
            Assert.Equal(new uint[] { 7, 9, 3, 3 }, d.SelectMany(x => new[] { x.LowerBound, x.UpperBound }));
        }

        [Fact]
        public void BoolArrays()
        {
            // Bits pack most significant first: the first eight give 1000 0001 = 0x81, and the
            // ninth opens a zero-padded second byte, 0x80.
            Assert.Equal(new byte[] { 0x81, 0x80 }, new[] { true, false, false, false, false, false, false, true, true }.ToBytes());
            Assert.Equal(new[] { true, true }, new[] { true, false }.Or(new[] { false, true }));
            Assert.True(new[] { true, true }.AllTrue());
            Assert.True(new[] { false, false }.AllFalse());
            Assert.True(new[] { true, false }.Mixed());
            // Arrays of different lengths are rejected.
            Assert.Throws<ArgumentException>(() => new[] { true }.And(new[] { true, false }));
        }

        [Fact]
        public void MergingSortedSequences()
        {
            var output = new List<int>();
            // The merge helpers expect enumerators already on their first element, which Start
            // provides.
            ArrayOps.IntersectAscArray(Start(1, 2, 4, 6), Start(2, 3, 4), output);
            Assert.Equal(new[] { 2, 4 }, output);
            output.Clear();
            ArrayOps.SubtractDesArray(Start(6, 4, 2, 1), Start(4, 1), output);
            Assert.Equal(new[] { 6, 2 }, output);
            output.Clear();
            // Removing the leading elements must still leave the tail in descending order.
            ArrayOps.SubtractDesArray(Start(6, 4, 2, 1), Start(6, 4), output);
            Assert.Equal(new[] { 2, 1 }, output);
            output.Clear();
            ArrayOps.SubtractAscArray(Start(1, 2, 5, 7), Start(2), output);
            Assert.Equal(new[] { 1, 5, 7 }, output);
        }

        /// <summary>
        /// Moves to the first value so callers receive a positioned enumerator.
        /// </summary>
        static IEnumerator<int> Start(params int[] values)
        {
            var e = values.GetGenericEnumerator();
            e.MoveNext();
            return e;
        }

        [Fact]
        public void RandomData()
        {
            var r = new Random(1);
            // Both the character bounds and the length bounds are inclusive.
            var s = r.NextString('a', 'c', 2, 4);
            Assert.InRange(s.Length, 2, 4);
            Assert.All(s, c => Assert.InRange(c, 'a', 'c'));
            Assert.InRange(new Range<int>(1, 5).Next(), 1, 5);
            var list = Enumerable.Range(0, 10).ToList();
            Assert.Equal(3, list.DistinctRandomPick(3, true).Distinct().Count());
            Assert.Contains(list.RandomPick(), list);
            var flags = new bool[4];
            // Exactly one slot becomes true, and RandomSet returns its index.
            int slot = flags.RandomSet(true, false);
            Assert.Equal(new[] { slot }, Enumerable.Range(0, 4).Where(i => flags[i]));
        }

        [Fact]
        public void DistinctRandomIntegersStayInRange()
        {
            foreach (var hash in new[] { true, false })
            {
                // Both generation modes must give distinct values inside the inclusive range
                // 100..110.
                var arr = ArrayOps.CreateDistinctRandomIntegerArray(100, 110, 5, hash);
                Assert.Equal(5, arr.Distinct().Count());
                Assert.All(arr, v => Assert.InRange(v, 100, 110));
            }
        }

        [Fact]
        public void RandomWithOddsAndLengthFromTheGivenGenerator()
        {
            var r = new Random(3);
            // With a tiny probability, fifty draws from seed 3 give no true; a probability above 1
            // is rejected.
            Assert.DoesNotContain(true, Enumerable.Range(0, 50).Select(_ => r.NextBoolean(0.0000001)));
            Assert.Throws<ArgumentException>(() => r.NextBoolean(1.5));
            // The length is drawn from r, so two generators with one seed give the same strings.
            Assert.Equal(new Random(7).NextString('a', 'z', 1, 30), new Random(7).NextString('a', 'z', 1, 30));
        }

        [Fact]
        public void CollectionConveniences()
        {
            var seen = new List<string>();
            // The callback's result decides whether to go on: i < 1 is true for "a" and false for
            // "b", so the walk stops after "1b".
            new[] { "a", "b", "c" }.ForEach((i, s) => { seen.Add(i + s); return i < 1; });
            Assert.Equal(new[] { "0a", "1b" }, seen);
            // Keys are kept and each value is mapped: 2 becomes 20.
            var d = new Dictionary<string, int> { { "x", 2 } }.NewDictionary(v => v * 10);
            Assert.Equal(20, d["x"]);
            var q = new Queue<int>();
            q.Enqueue(1, 2, 3);
            // Dequeue(n) takes the oldest first, while Pop(n) below takes the newest first.
            Assert.Equal(new[] { 1, 2 }, q.Dequeue(2));
            var st = new Stack<int>();
            st.Push(1, 2);
            Assert.Equal(new[] { 2, 1 }, st.Pop(2));
            // In includes both ends, but Between excludes the upper bound, so 3 is not between 1
            // and 3.
            Assert.True(3.In(1, 3));
            Assert.True(2.Between(1, 3));
            Assert.False(3.Between(1, 3));
        }

        [Fact]
        public void CharactersBytesAndHex()
        {
            Assert.True('a'.IsASCIILetter());
            Assert.False('中'.IsASCII());
            // Accented Latin letters are outside ASCII too, not only CJK.
            Assert.False('é'.IsASCII());
            Assert.Equal(0xB, ((byte)0xAB).LowerHalf());
            Assert.Equal(0xA, ((byte)0xAB).HigherHalf());
            // A uint always prints as eight uppercase hex digits.
            Assert.Equal("0000ABCD", 0xABCDu.ToHex());
            Assert.Equal(4, 1.ToBytes().Length);
        }

        [Fact]
        public void PointsClocksAndTimeout()
        {
            Assert.Equal(5, new Point(0, 0).GetDistance(new Point(3, 4)));
            // Width and height count both edge points: x 1..4 gives 4 and y 2..6 gives 5.
            Assert.Equal(new Rectangle(1, 2, 4, 5), new[] { new Point(1, 6), new Point(4, 2) }.GetBound());
            // The result is the next whole hour strictly after now.
            var next = DateTime.Now.NextSharpClock();
            Assert.Equal(0, next.Minute);
            Assert.True(next > DateTime.Now);
            // The watcher fires once after 50 ms and turns itself off; the 5 s wait only bounds a
            // slow run.
            using (var fired = new ManualResetEventSlim())
            using (var w = new TimeoutWatcher(50, () => fired.Set()))
            {
                w.Start();
                Assert.True(fired.Wait(5000));
                Assert.False(w.Enabled);
            }
        }

        class Positive : IChecker<int> { public bool Check(int v) { return v > 0; } }
        class Even : IChecker<int> { public bool Check(int v) { return v % 2 == 0; } }

        [Fact]
        public void CombiningPredicates()
        {
            var both = new IChecker<int>[] { new Positive(), new Even() };
            Assert.True(both.ToMultiChecker().Check(2));
            Assert.False(both.ToMultiChecker().Check(3));
            // By default every checker must pass; with false any one is enough, so 3 passes on
            // Positive alone.
            Assert.True(both.ToMultiChecker(false).Check(3));
            // Nested groups are joined so one passing group suffices: -2 is Even though not
            // Positive.
            Assert.True(new[] { new IChecker<int>[] { new Even() }, new IChecker<int>[] { new Positive() } }.ToMultiChecker().Check(-2));
        }

        [Fact]
        public void TextValidators()
        {
            Assert.True(TextChecker.Create(new[] { "x", "b" }, StringSearchMode.Any).Check("abc"));
            // SequentialAll needs the targets in the given order, and "c" comes after "a" in
            // "abc".
            Assert.False(TextChecker.Create(new[] { "c", "a" }, StringSearchMode.SequentialAll).Check("abc"));
            // The number restricts where the target is matched: with 3, "xxxneedle" passes and
            // "needle" fails.
            Assert.True(TextChecker.Create("b", 1).Check("abc"));
            var url = TextChecker.REGCreate(new[] { "#" }, new[] { "http://", "https://" }, @"[a-z.]+/?#?");
            Assert.True(url.Check("https://example.org/#top"));
            // The prefix list gates the match, so an ftp scheme fails.
            Assert.False(url.Check("ftp://example.org"));
            // Combined checkers pass on "abc" through the letter pattern even though the digit
            // pattern fails.
            Assert.True(TextChecker.Create(TextChecker.REGCreate(@"\d+"), TextChecker.REGCreate("[a-z]+")).Check("abc"));
        }

        [Fact]
        public void TargetsReachTheOptionChecker()
        {
            var option = new StringSearchOption { StartIndicator = "<b>", EndIndicator = "</b>", Mode = StringSearchMode.All };
            var checker = TextChecker.Create(new[] { "x", "y" }, option);
            // Targets are matched only between the indicators, so the x outside <b> in the next
            // case does not count.
            Assert.True(checker.Check("a<b>yx</b>"));
            Assert.False(checker.Check("x<b>y</b>"));
            // A second checker built from the same option must not change the first one.
            TextChecker.Create(new[] { "z" }, option);
            Assert.True(checker.Check("a<b>yx</b>"));
        }

        [Fact]
        public void BinaryFormsRoundTrip()
        {
            var ms = new MemoryStream();
            var retrieval = new StringRetrievalOption { StartIndex = 2, MaximumReturn = 9, IncludeEndIndicator = true, Locator = "L", StartIndicator = new[] { "<" }, EndIndicator = new[] { ">" } };
            // Reads must follow the same order as these writes.
            ms.WriteStringRetrieveOption(retrieval);
            ms.WriteStringSearchOption(new StringSearchOption { StartPosition = 1, Target = new[] { "t" }, Mode = StringSearchMode.SequentialAll });
            ms.WriteTextValidator(TextChecker.Create("needle", 3));
            ms.WriteTextValidator(TextChecker.Create(new[] { "a", "b" }, StringSearchMode.All));
            ms.WriteTextValidator(TextChecker.REGCreate(@"\d+"));
            ms.WriteInt32Range(new Range<int>(-4, 9));
            ms.SeekToBegin();
            var r = ms.ReadStringRetrieveOption();
            // Fields that were not set come back at their defaults: IncludeStartIndicator false
            // and Boundary null.
            Assert.Equal(new object[] { 2, 9, false, true, "L", null, "<", ">" }, new object[] { r.StartIndex, r.MaximumReturn, r.IncludeStartIndicator, r.IncludeEndIndicator, r.Locator, r.Boundary, r.StartIndicator[0], r.EndIndicator[0] });
            var s = ms.ReadStringSearchOption();
            Assert.Equal(StringSearchMode.SequentialAll, s.Mode);
            Assert.Equal(new[] { "t" }, s.Target);
            var v = ms.ReadTextValidator();
            Assert.True(v.Check("xxxneedle"));
            Assert.False(v.Check("needle"));
            // All mode ignores order, unlike SequentialAll.
            Assert.True(ms.ReadTextValidator().Check("ba"));
            // A regex validator reads back as null, yet its bytes are still consumed, so the range
            // after it lines up.
            Assert.Null(ms.ReadTextValidator());
            var range = ms.ReadInt32Range();
            Assert.Equal(-4, range.LowerBound);
            Assert.Equal(9, range.UpperBound);
        }

        [Fact]
        public void SmallValues()
        {
            // Start 1 and end 4 select "bcd"; the instance built with false must still equal the
            // copy, the plain string and the copy's hash.
            var shared = new SubString("abcdef", 1, 4, false);
            var copy = new SubString("abcdef", 1, 4);
            Assert.True(shared.Equals(copy));
            Assert.True(shared.Equals("bcd"));
            Assert.Equal(copy.GetHashCode(), shared.GetHashCode());
            var ms = new MemoryStream();
            shared.SaveToStream(ms);
            // Encoding and compression are recorded in the stream, so a plain ReadString recovers
            // both entries.
            copy.SaveToStream(ms, Encoding.Unicode, System.IO.Compression.ByteCompressionMethods.GZip);
            ms.SeekToBegin();
            Assert.Equal("bcd", ms.ReadString());
            Assert.Equal("bcd", ms.ReadString());
            Assert.Equal("bcd", shared.GetText());
            Assert.Throws<InvalidOperationException>(() => shared.StartIndex = 0);
            // Each separator stays attached to the piece before it.
            var parts = "a/b.c".SplitPreservingSeparators(new[] { '/', '.' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "a/", "b.", "c" }, parts.Select(p => p.ToString()));
            Assert.NotEqual(parts[0], "a".SplitPreservingSeparators(new[] { '/' }, StringSplitOptions.None)[0]);
            var pair = new Pair<int, string>(1, "x") { Value2 = "y" };
            Assert.Equal("y", pair.Value2);
            // The four positions print comma-joined: original start, original end, mapping start,
            // mapping end.
            Assert.Equal("1,2,3,4", new SegmentMapping { OriginalStartPosition = 1, OriginalEndPosition = 2, MappingStartPosition = 3, MappingEndPosition = 4 }.ToString());
        }

        public class Target
        {
            public Target() { }
            public Target(int n, string s = "d") { N = n; S = s; }
            public int N { get; set; }
            public string S { get; set; }
            public Target Other { get; set; }
            public int Twice(int v, int plus = 0) { return 2 * v + plus; }
            public static int Zero() { return 0; }
            public void Fail(int v) { throw new FormatException(); }
        }

        public class Picky
        {
            public Picky(int n) { if (n < 0) throw new ArgumentOutOfRangeException(); N = n; }
            public Picky(string s) { N = s.Length; }
            public int N;
        }

        [Fact]
        public void ReflectionDrivenByStrings()
        {
            // The string "4" is converted for the (int, string) constructor, and S takes its
            // default "d".
            var t = (Target)typeof(Target).InvokeConstructor(new[] { "4" });
            Assert.Equal(4, t.N);
            Assert.Equal("d", t.S);
            Assert.Equal(14, typeof(Target).InvokeMethod("Twice", t, new[] { "7" }));
            // Exceptions thrown by the target come back wrapped in TargetInvocationException.
            Assert.IsType<FormatException>(Assert.Throws<TargetInvocationException>(() => typeof(Target).InvokeMethod("Fail", t, new[] { "1" })).InnerException);
            // "-1" makes the int constructor throw, so the string constructor is used instead: N
            // is the length of "-1", which is 2.
            Assert.Equal(2, ((Picky)typeof(Picky).InvokeConstructor(new[] { "-1" })).N);
            var pair = (Pair<string, int>)"a,1".ConvertTo(typeof(Pair<string, int>));
            Assert.Equal("a", pair.Value1);
            Assert.Equal(1, pair.Value2);
            Assert.True(typeof(Target).HasMethod("Twice"));
            Assert.Equal(0, typeof(Target).GetMethod("Zero").Invoke(null, null, true));
            Assert.Equal(typeof(List<int>), "List<int>".ConvertToType());
            Assert.Equal(new[] { 1, 2, 3 }, "1,2,3".ConvertTo(typeof(int[])));
            // ';' separates the outer arrays and ',' the inner elements.
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, "1,2;3".ConvertTo(typeof(int[][])));
            // The "long:" prefix gives an Int64, not an Int32.
            Assert.Equal(5L, "long:5".ConvertToBasicObject());
            Assert.Equal(new List<int> { 1, 2, 3 }, "1,2,3".ConvertTo(typeof(List<int>)));
            Assert.Equal(new Dictionary<string, int> { { "a", 1 } }, "a,1".ConvertTo(typeof(Dictionary<string, int>)));
            var sb = (StringBuilder)ReflectionEx.GetObject(typeof(StringBuilder).Assembly.Location, "System.Text.StringBuilder");
            Assert.Equal(0, sb.Length);
        }

        /// <summary>
        /// An unresolvable using is tolerated; the constructor sets N to 6 and S to "é", then the
        /// property sets N to 8.
        /// </summary>
        const string Xml = "<ObjectDescription><using ns=\"No.Such\"/><using ns=\"Tests\"/><using ex=\"Ext\"/><object id=\"t\" type=\"CoreTests+Target\" ctor=\"6,é\"><property name=\"N\" value=\"8\"/></object></ObjectDescription>";

        [Fact]
        public void ObjectsFromXml()
        {
            var t = (Target)Xml.GetObject();
            Assert.Equal(8, t.N);
            Assert.Equal("é", t.S);
            string[] names;
            // Concatenated descriptions yield one object each, and names holds their ids.
            var all = (Xml + Xml).GetObjects(out names);
            Assert.Equal(2, all.Length);
            Assert.Equal("é", ((Target)all[1]).S);
            Assert.Equal(new[] { "t", "t" }, names);
            Assert.Equal(2, (Xml + Xml).GetObjects().Length);
            const string head = "<ObjectDescription><using ns=\"Tests\"/><object id=\"t\" type=\"CoreTests+Target\">";
            // The ref points at an object declared later, and its long value is converted for the
            // int property.
            var converted = (Target)(head + "<property name=\"N\" ref=\"five\"/></object><object id=\"five\" type=\"long\" value=\"5\"/></ObjectDescription>").GetObject();
            Assert.Equal(5, converted.N);
            Assert.Equal(new[] { new Version(1, 2), new Version(3, 4) }, "<ObjectDescription><using ns=\"System\"/><object id=\"a\" type=\"Version[]\"><Version value=\"1.2\"/><Version value=\"3.4\"/></object></ObjectDescription>".GetObject());
            // "u.N" resolves to an int, which cannot go into the Target-typed Other.
            var e = Assert.Throws<InvalidOperationException>(() => (head + "<property name=\"Other\" ref=\"u.N\"/></object><object id=\"u\" type=\"CoreTests+Target\" ctor=\"1,abc\"/></ObjectDescription>").GetObject());
            Assert.Equal(System_Extension_Library_Messages.TypeNotMatch, e.Message);
        }

        [Fact]
        public void MemoryStreamToAndFromAFile()
        {
            var path = Path.GetTempFileName();
            var ms = new MemoryStream(new byte[] { 1, 2 });
            ms.WriteToFile(path);
            // WriteToFile replaces the file contents and AppendToFile adds to them, so the file
            // ends up holding 1, 2, 1, 2.
            ms.AppendToFile(path);
            var back = new MemoryStream();
            back.ReadFromFile(path);
            Assert.Equal(new byte[] { 1, 2, 1, 2 }, back.ToArray());
            File.Delete(path);
        }

        static string[] Tokens(StringReader r)
        {
            var list = new List<string>();
            while (r.MoveNext()) list.Add(((IEnumerator<string>)r).Current);
            return list.ToArray();
        }

        [Fact]
        public void Tokeniser()
        {
            // The third argument keeps separators as tokens.
            Assert.Equal(new[] { "ab", ",", "cd" }, Tokens(new StringReader("ab,cd", false, true, ',')));
            // Without separators kept, empty tokens are dropped too.
            Assert.Equal(new[] { "ab", "cd" }, Tokens(new StringReader("ab,,cd,", false, false, ',')));
            var r = new StringReader("a,b", false, true, ',');
            r.MoveNext();
            // Reset restarts from the beginning even partway through.
            r.Reset();
            Assert.Equal(new[] { "a", ",", "b" }, Tokens(r));
            // With caching on, a full read followed by Reset replays the same tokens.
            var cached = new StringReader("a,b", true, true, ',');
            Tokens(cached);
            cached.Reset();
            Assert.Equal(new[] { "a", ",", "b" }, Tokens(cached));
        }

        class LinkAnalyzer : IHtmlAnalyzer
        {
            public bool CanAnalyze(string text) { return text.Contains("href"); }
            public HtmlAnalyzingResult Analyze(string text) { return new HtmlAnalyzingResult(new[] { text }, null); }
        }

        [Fact]
        public void DispatchToHtmlAnalysers()
        {
            var c = new HtmlAnalyzerCollection(new LinkAnalyzer());
            Assert.Equal("<a href>", c.Analyze("<a href>").Links[0]);
            // When no analyzer accepts the text, the result is null.
            Assert.Null(c.Analyze("plain"));
        }

        [Fact]
        public void StreamHelpersRoundTrip()
        {
            var ms = new MemoryStream();
            var now = DateTime.Now;
            // The check code takes four bytes, which SkipInt32 passes over.
            ms.WriteCheckCode(255);
            ms.WriteInt64(-5L); ms.WriteUInt16(7); ms.WriteUInt64(ulong.MaxValue); ms.WriteDouble(1.5); ms.WriteFloat(2.5f);
            // The byte-count overloads write only that many bytes: 0x123456 fits in 3.
            ms.WriteBoolean(true); ms.WriteDateTime(now); ms.WriteInt64(0x123456, 3); ms.WriteInt32(-1, 4);
            // Writing starts at index 1, so only 8 and 7 are stored.
            ms.WriteInt32s(new[] { 9, 8, 7 }, 1);
            ms.WriteString("plain");
            ms.WriteString("nolen", null, System.IO.Compression.ByteCompressionMethods.None, false, true);
            ms.WriteString(null, false);
            ms.WriteString("中文", Encoding.Unicode, System.IO.Compression.ByteCompressionMethods.Deflate);
            // Starting at index 1 leaves { null, "c" }; null entries survive the round trip.
            ms.WriteStringList(new[] { "a", null, "c" }, 1);
            ms.WriteStringList(null, false);
            ms.WriteStringDictionary(new Dictionary<string, string> { { "k", "v" } }, true);
            ms.WriteList(new[] { 4, 5 }, WritingMode.New, true);
            ms.WriteSegmentMapping(new SegmentMapping { OriginalStartPosition = 3 }, true);
            ms.SeekToBegin();
            ms.SkipInt32();
            Assert.Equal(-5L, ms.ReadInt64()); Assert.Equal(7, ms.ReadUInt16()); Assert.Equal(ulong.MaxValue, ms.ReadUInt64());
            Assert.Equal(1.5, ms.ReadDouble()); Assert.Equal(2.5f, ms.ReadFloat()); Assert.True(ms.ReadBoolean());
            Assert.Equal(now, ms.ReadDateTime()); Assert.Equal(0x123456, ms.ReadInt64(3)); Assert.Equal(-1, ms.ReadInt32(4));
            Assert.Equal(new[] { 8, 7 }, ms.ReadInt32s(2));
            Assert.Equal("plain", ms.ReadString(true));
            Assert.Equal("nolen", ms.ReadString());
            Assert.Null(ms.ReadString(false));
            Assert.Equal("中文", ms.ReadString());
            Assert.Equal(new[] { null, "c" }, ms.ReadStringList());
            Assert.Null(ms.ReadStringList(false));
            var dict = new Dictionary<string, string>();
            ms.ReadStringDictionary(dict, true);
            Assert.Equal("v", dict["k"]);
            var list = new List<int>();
            ms.ReadList(list, true);
            Assert.Equal(new[] { 4, 5 }, list);
            Assert.Equal(3, ms.ReadSegmentMapping(true).OriginalStartPosition);
            // Every write was matched by a read, so no bytes remain.
            Assert.Equal(ms.Length, ms.Position);
            ms.SeekToBegin();
            // The stored code 255 is not the Common code, so Check throws.
            Assert.Throws<InvalidDataException>(() => ms.Check(IOCheckCodes.Common));
        }
    }

    /// <summary>
    /// The XML using ex="Ext" names this class.
    /// </summary>
    public static class Ext
    {
        public static int Zero() { return 0; }
        public static int Plus(this CoreTests.Target t, int v) { return t.N + v; }
    }

    static class System_Extension_Library_Messages
    {
        /// <summary>
        /// The text must equal the message the library throws for a type mismatch.
        /// </summary>
        public const string TypeNotMatch = "The value does not match the type.";
    }
}
