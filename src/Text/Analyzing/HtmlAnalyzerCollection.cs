/*
 * Combines several HTML analyzers behind the same interfaces and hands each text to the first one
 * that accepts it.
 */
namespace System.Text.Analyzing
{
    public class HtmlAnalyzerCollection : IHtmlAnalyzer, ITextAnalyzer<HtmlAnalyzingResult>
    {
        private IHtmlAnalyzer[] m_analyzers;

        public HtmlAnalyzerCollection(params IHtmlAnalyzer[] analyzers)
        {
            m_analyzers = analyzers;
        }

        #region IHtmlAnalyzer Members

        /// <summary>
        /// Accepts any text, so a caller learns that nothing matched only from the null that
        /// Analyze returns.
        /// </summary>
        public bool CanAnalyze(string text)
        {
            return true;
        }

        public HtmlAnalyzingResult Analyze(string text)
        {
            // Array order sets priority: when two analyzers both accept a text, only the earlier
            // one runs.
            foreach (IHtmlAnalyzer analyer in m_analyzers)
            {
                if (analyer.CanAnalyze(text))
                {
                    return analyer.Analyze(text);
                }
            }
            return null;
        }

        #endregion
    }
}
