using System.Windows.Forms;

namespace System.Net.Download
{
    /// <summary>
    /// What a crawled link is: a page opened in the browser or a file downloaded.
    /// </summary>
    public enum CrawlerDataTypes
    {
        Page,
        File
    }

    public enum CrawlerDataStatus
    {
        ToBeProcessed,
        Processed,
        Failed
    }

    /// <summary>
    /// What BrowserBasedWebCrawler reports through its MessageGenerated event.
    /// </summary>
    public enum WebCrawlerMessages
    {
        Status_Paused,
        Status_Pausing,
        Status_InProgress,
        Status_Completed,
        ProcessDetails,
        QueryDetails,
        TasksNotReady,
        NewFileQuery,
        NewPageQuery,
        DataSaving,
        DataSaved,
        Error_Timeout,
        Error_PageValidationFailed,
        Error_QueryFailed,
        Error_DownloadFailed,
        Error_SaveFailed,
        Debug_PageReady,
        Debug_PageValidationSucceeded,
        Debug_NoMoreScript,
        Debug_ScriptFound,
        Debug_ScriptExecuted
    }

    /// <summary>
    /// What WebBrowserBasedQuery reports through its MessageGenerated event.
    /// </summary>
    public enum QueryMessages
    {
        AllDone,
        BrowserStatusUpdate,
        CurrentQueryFailed,
        CurrentQueryStart,
        CurrentQuerySucceeded,
        InteractiveTimerStart,
        PageStillLoading,
        Scrolling,
        Timeout,
        UpdateDetectedWhenScrolling
    }

    /// <summary>
    /// A query run in steps: started with BeginQuery, followed through its messages.
    /// </summary>
    public interface IQuery
    {
        event Action<QueryMessages, object> MessageGenerated;
        string CurrentQuery { get; }
        int QueryCount { get; }
        int CurrentQueryIndex { get; }
        int Progress { get; }
        bool IsTimeout { get; }
        void BeginQuery(string query);
        void Retry();
    }

    /// <summary>
    /// Turns a URL into path parts and the parts back into the URL.
    /// </summary>
    public interface IUrlPathConverter<T>
    {
        T[] GetPath(string url);
        string GetUrl(T[] path);
    }
}
