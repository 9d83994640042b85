/*
 * Wraps an MSHTML element so callers can set attributes, trigger a click and read or replace its
 * inner HTML. Each member passes straight through to the held element. Only code in the same
 * assembly can create one, and construction fails on null.
 */
using mshtml;
using System;

namespace Microsoft.Win32.WinAPI
{
    public class WrappedHtmlElement
    {
        private IHTMLElement _element;

        internal WrappedHtmlElement(IHTMLElement element)
        {
            // Rejects null here so that every member can use _element without a check.
            if (element == null) { throw new NullReferenceException(); }
            _element = element;
        }

        public void SetAttribute(string attribute, string value)
        {
            _element.setAttribute(attribute, value, 1);
        }
        public void Click()
        {
            _element.click();
        }
        public string InnerHtml
        {
            get
            {
                return _element.innerHTML;
            }
            set
            {
                _element.innerHTML = value;
            }
        }
    }
}
