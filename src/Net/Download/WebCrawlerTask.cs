using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System_Extension_Library.System.Net.Download;

namespace System.Net.Download
{
    /// <summary>
    /// One crawl task of a BrowserBasedWebCrawler: the links it takes (pages and files matched by
    /// its checkers), its queue of links, the commands run on each page and what a success keeps.
    /// Its state lives in a host stream as records: the info, the links, then the data kept for
    /// each link.
    /// </summary>
    public class WebCrawlerTask
    {
        const int InfoRecord = 0, LinksRecord = 1;

        Stream _host;
        RecordList<RecordStream> _records;
        List<CrawlerDataWrapper> _links = new List<CrawlerDataWrapper>();
        HashSet<string> _known = new HashSet<string>();
        CrawlerDataWrapper _current;
        int _commandIndex;
        byte[] _savedInfo;
        volatile bool _saving;
        object _lock = new object();

        /// <summary>
        /// A task kept in the host stream; an empty stream starts a new task, otherwise the task
        /// saved there is loaded.
        /// </summary>
        public WebCrawlerTask(string name, Stream host)
        {
            Name = name;
            Commands = new List<WebCrawlerCommand>();
            MaxFailure = 3;
            Timeout = 60;
            _host = host;
            if (host.Length == 0)
            {
                host.WriteInt64(-1);
                _records = new RecordList<RecordStream>(host);
                _records.AddNew();
                _records.AddNew();
            }
            else
            {
                host.SeekToBegin();
                _records = new RecordList<RecordStream>(host, host.ReadInt64());
                _records.LoadInfo();
                _loadInfo(_records[InfoRecord]);
                _loadLinks(_records[LinksRecord]);
            }
        }

        public string Name { get; set; }
        /// <summary>
        /// Seconds a page may take, as the crawler's TimeOut.
        /// </summary>
        public double Timeout { get; set; }
        public bool TimeoutAsFailure { get; set; }
        public bool Scrolling { get; set; }
        public int ScrollTrips { get; set; }
        public int ScrollSteps { get; set; }
        public int PageScrollWait { get; set; }

        /// <summary>
        /// Links this task opens as pages.
        /// </summary>
        public ITextChecker PageLinks { get; set; }

        /// <summary>
        /// Links this task downloads as files.
        /// </summary>
        public ITextChecker FileLinks { get; set; }

        /// <summary>
        /// Run on every page in order: each checks the page, keeps what it retrieves, and its
        /// script is run on the page before the next command.
        /// </summary>
        public List<WebCrawlerCommand> Commands { get; private set; }

        /// <summary>
        /// Failures after which a link is given up.
        /// </summary>
        public int MaxFailure { get; set; }

        public int SucceededCount { get; private set; }
        public int FailedCount { get; private set; }

        /// <summary>
        /// Raised with a message text and its subject (a link or a script).
        /// </summary>
        public event Action<string, object> MessageGenerated;

        /// <summary>
        /// Raised for a link found on a page that this task does not take.
        /// </summary>
        public event Action<string> LinkNotIdentified;

        /// <summary>
        /// False while the task is being saved.
        /// </summary>
        public bool IsReady { get { return !_saving; } }

        public int UnprocessedLinkCount
        {
            get { lock (_lock) return _links.Count(n => n.Data.Status == CrawlerDataStatus.ToBeProcessed); }
        }

        void _message(string format, object subject)
        {
            if (MessageGenerated != null)
                MessageGenerated(string.Format(format, subject), subject);
        }

        bool _add(string url, CrawlerDataTypes type, bool seed)
        {
            lock (_lock)
            {
                if (!_known.Add(url))
                    return false;
                _links.Add(new CrawlerDataWrapper { Data = new CrawlerData(url, type) { IsSeed = seed, Updated = true }, Position = -1 });
            }
            _message(DownloadResources.Message_NewLinkCount_WebCrawler, url);
            return true;
        }

        /// <summary>
        /// Takes the link when one of the checkers accepts it (files first); a link the task
        /// already has is taken without being queued again.
        /// </summary>
        public bool AddLink(string url)
        {
            CrawlerDataTypes type;
            if (FileLinks != null && FileLinks.Check(url))
                type = CrawlerDataTypes.File;
            else if (PageLinks != null && PageLinks.Check(url))
                type = CrawlerDataTypes.Page;
            else
                return false;
            lock (_lock)
                if (_known.Contains(url))
                    return true;
            return _add(url, type, false);
        }

        /// <summary>
        /// Queues a page to start from, whatever the checkers say.
        /// </summary>
        public void AddSeed(string url)
        {
            _add(url, CrawlerDataTypes.Page, true);
        }

        /// <summary>
        /// The first link still to be processed, in the order the links came; null when there is
        /// none.
        /// </summary>
        public CrawlerData NextQuery()
        {
            lock (_lock)
            {
                _current = _links.FirstOrDefault(n => n.Data.Status == CrawlerDataStatus.ToBeProcessed);
                _commandIndex = 0;
                if (_current == null)
                    return null;
                _current.Data.AttemptCount++;
                _current.Data.LastAttemptDate = DateTime.Now;
                _current.Data.Updated = true;
            }
            _message(DownloadResources.Message_NewQuery_WebCrawler, _current.Data.Url);
            return _current.Data;
        }

        /// <summary>
        /// Whether the page passes the validators of the enabled commands.
        /// </summary>
        public bool Validate(WebBrowser browser)
        {
            _message(DownloadResources.Message_PageValidation_WebCrawler, browser.Url);
            var html = browser.Document.Body.InnerHtml;
            return Commands.All(c => !c.Enabled || c.Validator == null || c.Validator.Check(html));
        }

        /// <summary>
        /// Keeps what the next enabled command retrieves from the page and returns its script;
        /// once every command has run, offers the page's links and returns null.
        /// </summary>
        public string NextCommand(WebBrowser browser)
        {
            while (_commandIndex < Commands.Count)
            {
                var command = Commands[_commandIndex++];
                if (!command.Enabled)
                    continue;
                var text = command.Retrieve(browser);
                if (text != null)
                    _data().WriteString(text);
                if (!command.ScriptText.IsNullOrEmptyOrBlank())
                {
                    _message(DownloadResources.Message_ScriptFound_WebCrawler, command.ScriptText);
                    return command.ScriptText;
                }
            }
            _message(DownloadResources.Message_ScriptExecuted_WebCrawler, null);
            foreach (HtmlElement link in browser.Document.Links)
            {
                var url = link.GetAttribute("href");
                if (!url.IsNullOrEmptyOrBlank() && !AddLink(url) && LinkNotIdentified != null)
                    LinkNotIdentified(url);
            }
            _message(DownloadResources.Message_NoMoreScript_WebCrawler, null);
            return null;
        }

        /// <summary>
        /// The record that keeps the current link's data, made on first use.
        /// </summary>
        RecordStream _data()
        {
            lock (_lock)
            {
                if (_current.Data._dataStream == null)
                {
                    _records.AddNew();
                    _current.Data._dataStream = _records.Last;
                    _current.Position = _records.Count - 1;
                    _current.Loaded = true;
                }
                return _current.Data._dataStream;
            }
        }

        /// <summary>
        /// The current link is done; a downloaded file's bytes are kept as its data.
        /// </summary>
        public void ReportSuccess(byte[] data)
        {
            if (data != null)
                _data().WriteBytes(data);
            lock (_lock)
            {
                _current.Data.Status = CrawlerDataStatus.Processed;
                _current.Data.Updated = true;
                SucceededCount++;
            }
            _message(DownloadResources.Message_PageReady_WebCrawler, _current.Data.Url);
        }

        /// <summary>
        /// The current link failed; it stays queued until it has failed MaxFailure times.
        /// </summary>
        public void ReportFailure()
        {
            lock (_lock)
            {
                var d = _current.Data;
                d.FailureCount++;
                d.Updated = true;
                if (d.FailureCount >= MaxFailure)
                {
                    d.Status = CrawlerDataStatus.Failed;
                    FailedCount++;
                }
                else
                {
                    // A failed link goes to the end of the queue.
                    _links.Remove(_current);
                    _links.Add(_current);
                }
            }
            _message(DownloadResources.Message_QueryError_WebCrawler, _current.Data.Url);
        }

        /// <summary>
        /// Writes the links and the data kept for them into the host stream.
        /// </summary>
        public void SaveLinks()
        {
            _saving = true;
            try
            {
                lock (_lock)
                {
                    var record = _records[LinksRecord];
                    record.SetLength(0);
                    record.WriteInt32(_links.Count);
                    foreach (var n in _links)
                    {
                        var d = n.Data;
                        record.WriteString(d.Url, false);
                        record.WriteInt32((int)d._dataType);
                        record.WriteBoolean(d.IsSeed);
                        record.WriteUInt16(d.AttemptCount);
                        record.WriteUInt16(d.FailureCount);
                        record.WriteUInt16(d.Tag);
                        record.WriteInt32((int)d.Status);
                        record.WriteDateTime(d.LastAttemptDate);
                        record.WriteInt64(n.Position);
                        if (d.Updated && d._dataStream != null)
                            d._dataStream.SaveInfo();
                        d.Updated = false;
                    }
                    record.SaveInfo();
                    _saveList();
                }
            }
            finally
            {
                _saving = false;
            }
        }

        /// <summary>
        /// Writes the task's settings and commands into the host stream, when they differ from
        /// what this task last saved or when forced.
        /// </summary>
        public void SaveInfo(bool force)
        {
            _saving = true;
            try
            {
                lock (_lock)
                {
                    var record = new MemoryStream();
                    record.WriteString(Name, false);
                    record.WriteDouble(Timeout);
                    record.WriteBoolean(TimeoutAsFailure);
                    record.WriteBoolean(Scrolling);
                    record.WriteInt32(ScrollTrips);
                    record.WriteInt32(ScrollSteps);
                    record.WriteInt32(PageScrollWait);
                    record.WriteInt32(MaxFailure);
                    record.WriteTextValidator(PageLinks);
                    record.WriteTextValidator(FileLinks);
                    record.WriteInt32(Commands.Count);
                    foreach (var c in Commands)
                        c.SaveToStream(record);
                    var info = record.ToArray();
                    if (!force && _savedInfo != null && info.SequenceEqual(_savedInfo))
                        return;
                    _records[InfoRecord].SetLength(0);
                    _records[InfoRecord].Write(info, 0, info.Length);
                    _records[InfoRecord].SaveInfo();
                    _saveList();
                    _savedInfo = info;
                }
            }
            finally
            {
                _saving = false;
            }
        }

        void _saveList()
        {
            _records.SaveInfo();
            _host.SeekToBegin();
            _host.WriteInt64(_records.InfoPosition);
            _host.Flush();
        }

        void _loadInfo(RecordStream record)
        {
            record.LoadInfo();
            Name = record.ReadString(false);
            Timeout = record.ReadDouble();
            TimeoutAsFailure = record.ReadBoolean();
            Scrolling = record.ReadBoolean();
            ScrollTrips = record.ReadInt32();
            ScrollSteps = record.ReadInt32();
            PageScrollWait = record.ReadInt32();
            MaxFailure = record.ReadInt32();
            PageLinks = record.ReadTextValidator();
            FileLinks = record.ReadTextValidator();
            int count = record.ReadInt32();
            for (int i = 0; i < count; i++)
                Commands.Add(new WebCrawlerCommand(record));
        }

        void _loadLinks(RecordStream record)
        {
            record.LoadInfo();
            int count = record.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var d = new CrawlerData(record.ReadString(false), (CrawlerDataTypes)record.ReadInt32())
                {
                    IsSeed = record.ReadBoolean(),
                    AttemptCount = record.ReadUInt16(),
                    FailureCount = record.ReadUInt16(),
                    Tag = record.ReadUInt16(),
                    Status = (CrawlerDataStatus)record.ReadInt32(),
                    LastAttemptDate = record.ReadDateTime()
                };
                var n = new CrawlerDataWrapper { Data = d, Position = record.ReadInt64() };
                if (n.Position >= 0)
                {
                    d._dataStream = _records[(int)n.Position];
                    n.Loaded = true;
                }
                _links.Add(n);
                _known.Add(d.Url);
            }
        }
    }
}
