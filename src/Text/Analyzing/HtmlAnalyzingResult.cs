/*
 * Carries the outcome of one HTML analysis: the links found and an untyped output object, both
 * stored exactly as passed and afterwards only readable.
 */
namespace System.Text.Analyzing
{
    public class HtmlAnalyzingResult
    {
        private string[] m_links;
        private object m_output;

        public HtmlAnalyzingResult(string[] links, object output)
        {
            m_links = links;
            m_output = output;
        }

        public string[] Links
        {
            get
            {
                return m_links;
            }
        }

        public object Output
        {
            get
            {
                return m_output;
            }
        }
    }
}
