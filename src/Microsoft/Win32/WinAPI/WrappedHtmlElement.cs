using mshtml;
using System;

namespace Microsoft.Win32.WinAPI
{
    public class WrappedHtmlElement
    {
        private IHTMLElement _ele;

        internal WrappedHtmlElement(IHTMLElement element)
        {
            // Rejects null here so that every member can use _ele without a check.
            if (element == null) { throw new NullReferenceException(); }
            _ele = element;
        }

        public void SetAttribute(string attribute, string value)
        {
            // Flag 1 makes MSHTML match the attribute name case-sensitively.
            _ele.setAttribute(attribute, value, 1);
        }
        public void Click()
        {
            _ele.click();
        }
        public string InnerHtml
        {
            get
            {
                return _ele.innerHTML;
            }
            set
            {
                _ele.innerHTML = value;
            }
        }
    }
}
