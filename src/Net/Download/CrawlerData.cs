using System;
using System.IO;

namespace System.Net.Download
{
    internal sealed class CrawlerDataWrapper
    {
        internal CrawlerData Data;
        internal long Position;
        internal bool Loaded = false;
    }

    public sealed class CrawlerData
    {
        internal string Url;
        internal bool IsSeed;

        internal ushort AttemptCount;
        internal ushort FailureCount;

        public ushort Tag;

        internal CrawlerDataStatus Status;
        internal DateTime LastAttemptDate;

        internal bool Updated;

        /// <summary>
        /// New records start as ToBeProcessed with no attempts. The parameterless constructor skips
        /// this and leaves every field at its default.
        /// </summary>
        internal CrawlerData(CrawlerDataTypes dataType)
        {
            Status = CrawlerDataStatus.ToBeProcessed;
            AttemptCount = 0;
            this._dataType = dataType;
        }

        /// <summary>
        /// Constructs a new CrawlerData based on the input parameters.
        /// </summary>
        /// <param name="url">The url of the page the CrawlerData is created for.</param>
        /// <param name="dataType">Specifies whether the page to be downloaded should be a page or process.</param>
        public CrawlerData(string url, CrawlerDataTypes dataType)
            : this(dataType)
        {
            this.Url = url;
        }

        internal CrawlerData() { }

        internal CrawlerDataTypes _dataType;
        public CrawlerDataTypes DataType
        {
            get
            {
                return _dataType;
            }
        }

        /// <summary>
        /// DataStream has no setter, so only code in this assembly can attach the page data.
        /// </summary>
        internal RecordStream _dataStream;

        /// <summary>
        /// Gets the data of the page. 
        /// </summary>
        public RecordStream DataStream
        {
            get
            {
                return _dataStream;
            }
        }
    }
}
