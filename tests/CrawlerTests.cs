using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Download;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class CrawlerTests
    {
        static string Url(CrawlerData d)
        {
            // The Url field is non-public, so it is read by reflection; null data gives null.
            return d == null ? null : (string)typeof(CrawlerData).GetField("Url", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
        }

        static WebCrawlerTask Task(Stream host)
        {
            // Pages need the host prefix; files need the prefix followed by ".pdf".
            return new WebCrawlerTask("news", host)
            {
                PageLinks = TextChecker.Create(new[] { "http://news.test/" }, StringSearchMode.Any),
                FileLinks = TextChecker.Create(new[] { "http://news.test/", ".pdf" }, StringSearchMode.SequentialAll)
            };
        }

        [Fact]
        public void TaskTakesLinksAndQueuesThem()
        {
            var task = Task(new MemoryStream());
            var messages = new List<string>();
            task.MessageGenerated += (m, a) => messages.Add(m);
            task.AddSeed("http://news.test/start");
            Assert.True(task.AddLink("http://news.test/a"));
            Assert.True(task.AddLink("http://news.test/files/x.pdf"));
            // A repeated link still returns true but is not queued again, so the count stays 3:
            // seed, a and pdf.
            Assert.True(task.AddLink("http://news.test/a"));
            // Both checkers reject another host.
            Assert.False(task.AddLink("http://other.test/b"));
            Assert.Equal(3, task.UnprocessedLinkCount);
            Assert.Contains(string.Format(System_Extension_LibraryTestNames.NewLink, "http://news.test/a"), messages);

            // The seed is served first, as a page.
            var first = task.NextQuery();
            Assert.Equal("http://news.test/start", Url(first));
            Assert.Equal(CrawlerDataTypes.Page, first.DataType);
            // A failed link is queued again and comes back after a and the file.
            task.ReportFailure();
            Assert.Equal("http://news.test/a", Url(task.NextQuery()));
            task.ReportSuccess(null);
            var file = task.NextQuery();
            Assert.Equal(CrawlerDataTypes.File, file.DataType);
            // The bytes go into the file's DataStream, checked at the end.
            task.ReportSuccess(new byte[] { 1, 2, 3 });
            Assert.Equal("http://news.test/start", Url(task.NextQuery()));
            // With MaxFailure 2, the second failure drops the seed, so FailedCount counts links
            // rather than attempts.
            task.MaxFailure = 2;
            task.ReportFailure();
            Assert.Null(task.NextQuery());
            Assert.Equal(2, task.SucceededCount);
            Assert.Equal(1, task.FailedCount);
            Assert.Equal(0, task.UnprocessedLinkCount);
            file.DataStream.SeekToBegin();
            Assert.Equal(new byte[] { 1, 2, 3 }, file.DataStream.ReadAllBytes());
        }

        [Fact]
        public void TaskSavedAndReloaded()
        {
            var host = new MemoryStream();
            var task = Task(host);
            // The timeout defaults to 60.
            Assert.Equal(60, task.Timeout);
            task.Scrolling = true;
            task.Commands.Add(new WebCrawlerCommand { Enabled = true, ScriptText = "@ClickByID,next", RetrieveCommand = "@ByIDcontent" });
            task.AddSeed("http://news.test/start");
            task.AddLink("http://news.test/files/x.pdf");
            task.AddLink("http://news.test/b");
            task.NextQuery();
            task.ReportSuccess(null);
            task.NextQuery();
            task.ReportSuccess(new byte[] { 9, 8 });
            task.SaveInfo(false);
            task.SaveLinks();
            Assert.True(task.IsReady);

            // Name and settings come from the stream, overriding the constructor name.
            var back = new WebCrawlerTask("ignored", host);
            Assert.Equal("news", back.Name);
            Assert.True(back.Scrolling);
            Assert.Equal("@ClickByID,next", back.Commands.Single().ScriptText);
            // The seed and the pdf succeeded, so only b is left.
            Assert.Equal(1, back.UnprocessedLinkCount);
            // The link checkers were restored as well.
            Assert.False(back.AddLink("http://other.test/c"));
            Assert.True(back.AddLink("http://news.test/c"));
            // Saved order is kept: b comes before the newly added c.
            Assert.Equal("http://news.test/b", Url(back.NextQuery()));
            back.SaveLinks();
            back.Timeout = 1500;
            back.MaxFailure = 2;
            back.SaveInfo(false);
            var third = new WebCrawlerTask("x", host);
            // b was taken but never reported, so it still counts along with c.
            Assert.Equal(2, third.UnprocessedLinkCount);
            Assert.Equal(1500, third.Timeout);
            Assert.Equal(2, third.MaxFailure);
            // Saved links keep their downloaded bytes, read here from private fields.
            var field = typeof(WebCrawlerTask).GetField("_links", BindingFlags.NonPublic | BindingFlags.Instance);
            var kept = ((IEnumerable)field.GetValue(third)).Cast<object>()
                .Select(w => (CrawlerData)w.GetType().GetField("Data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w))
                .Single(d => d.DataStream != null);
            kept.DataStream.SeekToBegin();
            Assert.Equal(new byte[] { 9, 8 }, kept.DataStream.ReadAllBytes());
        }

        [Fact]
        public void CommandRoundTrip()
        {
            var option = new StringRetrievalOption { StartIndicator = new[] { "<b>" }, EndIndicator = new[] { "</b>" } };
            var ms = new MemoryStream();
            new WebCrawlerCommand { Enabled = true, ScriptText = "@Script go()", Validator = TextChecker.Create("ok", 0), RetrieveCommand = option }.SaveToStream(ms);
            // RetrieveCommand may be a StringRetrievalOption, a string or null, and all three must
            // round trip.
            new WebCrawlerCommand { RetrieveCommand = "@ByID main" }.SaveToStream(ms);
            new WebCrawlerCommand().SaveToStream(ms);
            ms.SeekToBegin();
            var a = new WebCrawlerCommand(ms);
            Assert.True(a.Enabled);
            Assert.Equal("@Script go()", a.ScriptText);
            Assert.True(a.Validator.Check("is ok"));
            Assert.Equal(new[] { "</b>" }, ((StringRetrievalOption)a.RetrieveCommand).EndIndicator);
            var b = new WebCrawlerCommand(ms);
            // Enabled defaults to false.
            Assert.False(b.Enabled);
            Assert.Equal("@ByID main", b.RetrieveCommand);
            Assert.Null(new WebCrawlerCommand(ms).RetrieveCommand);
            Assert.Equal(ms.Length, ms.Position);
        }

        [Fact]
        public void PathGeneratorSplitsAndRestoresUrls()
        {
            var g = new PathGenerator();
            // The scheme is dropped and each separator stays with its segment.
            var path = g.GetPath("http://shop.test/a/b.html");
            Assert.Equal(new[] { "shop.test/", "a/", "b.html" }, path.Select(p => p.ToString()));
            Assert.Equal("shop.test/a/b.html", g.GetUrl(path));
            // ResolveLastPath also splits the last segment: each CJK character stands alone and
            // the ASCII run stays whole.
            var resolving = new PathGenerator { ResolveLastPath = true, Separators = new[] { '/', '?' } };
            var parts = resolving.GetPath("http://shop.test/q?名牌abc");
            Assert.Equal(new[] { "shop.test/", "q?", "名", "牌", "abc" }, parts.Select(p => p.ToString()));
            Assert.Equal("shop.test/q?名牌abc", resolving.GetUrl(parts));
        }

        class AnyElement : IChecker<HtmlElement> { public bool Check(HtmlElement e) { return true; } }

        [Fact]
        public void HtmlPathKeepsItsSteps()
        {
            var inner = new HtmlPath();
            inner.AddTagNamePath("a");
            var path = new HtmlPath();
            path.AddIDPath("main");
            path.AddClassNamePath("item", indexes: new[] { 0 });
            path.AddCheckerPath(new AnyElement());
            path.AddHtmlCheckerPath(TextChecker.REGCreate(".*"));
            path.AddPathSegment(inner);
            // The steps are read from private fields, so renaming _pathlist, _type or _arguments
            // breaks this test.
            var list = (IEnumerable)typeof(HtmlPath).GetField("_pathlist", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(path);
            var steps = list.Cast<object>().ToArray();
            Func<object, string> type = s => s.GetType().GetField("_type", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s).ToString();
            Func<object, object[]> args = s => (object[])s.GetType().GetField("_arguments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);
            Assert.Equal(new[] { "ID", "ClassName", "ElementChecker", "HtmlChecker", "Path" }, steps.Select(type));
            Assert.IsAssignableFrom<IChecker<HtmlElement>>(args(steps[2])[0]);
            Assert.Same(inner, args(steps[4])[0]);
        }
    }

    static class System_Extension_LibraryTestNames
    {
        /// <summary>
        /// The text must equal the library's new-link message, with {0} taking the URL.
        /// </summary>
        public const string NewLink = "新的WebLink#{0}已打开";
    }
}
