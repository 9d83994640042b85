namespace System.Text.Analyzing
{
    /// <summary>
    /// Turns a text into a result, for the texts it says it can analyze.
    /// </summary>
    public interface ITextAnalyzer<TResult>
    {
        bool CanAnalyze(string text);
        TResult Analyze(string text);
    }

    /// <summary>
    /// Finds the links and other output of an HTML page.
    /// </summary>
    public interface IHtmlAnalyzer : ITextAnalyzer<HtmlAnalyzingResult>
    {
    }
}
