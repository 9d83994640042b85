/*
 * Extension methods for the WinForms WebBrowser, HtmlDocument and HtmlElement that build content,
 * read attributes, run script, simulate user input, work with the selection and search elements.
 * Content builders create each new element through the owning HtmlDocument, configure it fully,
 * and only then append it to the tree. Attribute readers, script execution and selection access
 * drop down to the mshtml COM interfaces behind DomElement and DomDocument. Click and text-input
 * helpers build JScript source and pass it to ExecuteScript, escaping every interpolated string
 * through EscapeScriptString. The search methods share one pattern: walk Children or All forward
 * or backward, count matches in walk order, and select matches by that count.
 */
#region Using Directives

using mshtml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace System.Windows.Forms
{
    public static class WebBrowserExtension
    {
        #region SetAttribute

        /// <summary>
        /// Set an attribute on the object referenced by the HtmlElement object.
        /// </summary>
        /// <param name="attributeName">The name of the attribute to set.</param>
        /// <param name="value">The new value of the attribute.</param>
        /// <param name="element">Represents an HTML element in the document.</param>
        /// <remarks>If the attribute does not already exist, it will be added automatically.</remarks>
        public static void SetAttribute(this HtmlElement element, string attributeName, object value)
        {
            // value must not be null, because ToString is called on it directly; any object is
            // stored as its string form, e.g. 5 becomes "5".
            element.SetAttribute(attributeName, value.ToString());
        }

        #endregion SetAttribute

        #region AppendChild

        /// <summary>
        /// Append a child to the element's children.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If <paramref name="text"/> is supplied, it will be added as the innerText of the new element.
        /// </para>
        /// <para>
        /// If <paramref name="attributes"/> is supplied, each pair of values will be added as name- and value- attributes
        /// of the new element.
        /// </para>
        /// </remarks>
        public static void AppendChild(this HtmlElement element, string tagName, string text, params string[] attributes)
        {
            var document = element.Document;
            // A new element can only be created through a document, so without one this throws
            // InvalidOperationException before the tree is touched.
            if (document == null) { throw new InvalidOperationException(); }
            var child = document.CreateElement(tagName);
            child.InnerText = text;
            // attributes is read as name/value pairs, so an odd length drops the last unpaired
            // name: {"id","a","class"} gives count 2 and sets only id="a".
            int count = attributes.Length;
            if (count % 2 == 1) { count -= 1; }
            for (int i = 0; i < count; i += 2)
            {
                var name = attributes[i];
                // attributes[i] is the name and attributes[i + 1] is its value; the even count
                // above keeps i + 1 within the array.
                child.SetAttribute(name, attributes[i + 1]);
            }
            // The child is appended only after its text and attributes are set, so it enters the
            // tree already complete.
            element.AppendChild(child);
        }

        /// <summary>
        /// Append a child to the element's children.
        /// </summary>
        /// <remarks>
        /// If <paramref name="text"/> is supplied, it will be added as the innerText of the new element.
        /// </remarks>
        public static void AppendChild(this HtmlElement element, string tagName, string text)
        {
            var document = element.Document;
            // Same document precondition as the overload with attributes, and it throws before
            // creating anything.
            if (document == null) { throw new InvalidOperationException(); }
            var child = document.CreateElement(tagName);
            child.InnerText = text;
            element.AppendChild(child);
        }

        /// <summary>
        /// Append a child to the element's children.
        /// </summary>
        public static void AppendChild(this HtmlElement element, string tagName)
        {
            var document = element.Document;
            if (document == null) { throw new InvalidOperationException(); }
            // Creates an empty element with no text and no attributes, for example the "br" line
            // breaks that AppendText adds.
            var child = document.CreateElement(tagName);
            element.AppendChild(child);
        }

        #endregion

        #region AppendText

        /// <summary>
        /// Append the specified text to the content of the element.
        /// </summary>
        public static void AppendText(this HtmlElement element, string text, int indent, bool newLine = false, bool appendAsChild = false)
        {
            // Passing a null font skips the face and size attributes, so only the color is set,
            // fixed here to black.
            element.AppendText(text, indent, null, Color.Black, newLine, appendAsChild);
        }

        /// <summary>
        /// Append the specified text with specified format to the content of the element.
        /// </summary>
        /// <remarks>
        /// The text is wrapped in a font element. If <code>appendAsChild</code> is true it is appended to the element,
        /// otherwise to the element's parent (or the document body). If <code>newLine</code> is true a line break follows.
        /// </remarks>
        public static void AppendText(this HtmlElement element, string text, int indent, Font font, Color color, bool newLine = false, bool appendAsChild = false)
        {
            //Prepare the document.
            var document = element.Document;
            // The document is checked first because both the font element and any "br" are created
            // through it.
            if (document == null) { throw new InvalidOperationException(); }
            //Format the element.
            var child = document.CreateElement("font");
            if (font != null)
            {
                child.SetAttribute("face", font.Name);
                // The size attribute takes the 1 to 7 scale (8, 10, 12, 14, 18, 24 and 36 points);
                // the point size goes to the nearest step, e.g. 2 for a 9-point font.
                child.SetAttribute("size", (1 + new[] { 9f, 11f, 13f, 16f, 21f, 30f }.Count(s => font.SizeInPoints >= s)).ToString());
            }
            // The color attribute is set on every call, even when no font is given, and takes the
            // Color's Name string.
            child.SetAttribute("color", color.Name);
            // Indentation is made of leading spaces, e.g. indent 3 with "x" gives "   x"; zero or
            // negative values add nothing.
            if (indent > 0) { text = new string(' ', indent) + text; }
            child.InnerText = text;
            //Append the text.
            if (appendAsChild)
            {
                //Append the new element as a child.
                element.AppendChild(child);
                // The "br" goes into the same element as the text, immediately after the font
                // element.
                if (newLine) { AppendChild(element, "br"); }
            }
            else
            {
                //Append the new element to the parent.
                var parent = element.Parent;
                // An element without a parent falls back to the document body, so the text still
                // lands in the page.
                if (parent == null) { parent = document.Body; }
                parent.AppendChild(child);
                // The line break follows the font element in the same container that received it,
                // parent or body.
                if (newLine) { AppendChild(parent, "br"); }
            }
        }

        #endregion AppendText

        #region HttpRequest Intercepting.

        public static void BeginHttpRequestIntercepting(this WebBrowser browser, int port)
        {
        }

        public static void StopHttpRequestIntercepting(this WebBrowser browser) { }

        #endregion HttpRequest Intercepting.

        #region Attributes

        /// <summary>
        /// Returns name/value pairs only for attributes whose DOM node is marked specified and has
        /// a non-null value.
        /// </summary>
        public static Dictionary<string, string> GetAllSpecifiedAttributes(this HtmlElement element)
        {
            // The managed HtmlElement is reached through as its DomElement cast to IHTMLDOMNode,
            // because only the COM node exposes the attribute collection with its specified flags.
            var attributes = (IHTMLAttributeCollection)((IHTMLDOMNode)(element.DomElement)).attributes;
            Dictionary<string, string> ret = new Dictionary<string, string>();
            for (int i = 0; i < attributes.length; i++)
            {
                // The collection's item method takes its index by ref as an object, so the int is
                // boxed into a local first.
                object index = i;
                IHTMLDOMAttribute attr = (IHTMLDOMAttribute)attributes.item(ref index);
                // If a name occurs more than once, the first entry is kept and later ones are
                // skipped, so Add never sees a duplicate key.
                if (!ret.ContainsKey(attr.nodeName) && attr.specified && attr.nodeValue != null)
                {
                    ret.Add(attr.nodeName, attr.nodeValue.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Same walk as GetAllSpecifiedAttributes, except it ignores the specified flag and stores
        /// a null value as null rather than skipping it.
        /// </summary>
        public static Dictionary<string, string> GetAllAttributes(this HtmlElement element)
        {
            var attributes = (IHTMLAttributeCollection)((IHTMLDOMNode)(element.DomElement)).attributes;
            Dictionary<string, string> ret = new Dictionary<string, string>();
            for (int i = 0; i < attributes.length; i++)
            {
                object index = i;
                IHTMLDOMAttribute attr = (IHTMLDOMAttribute)attributes.item(ref index);
                if (!ret.ContainsKey(attr.nodeName))
                {
                    ret.Add(attr.nodeName, attr.nodeValue == null ? null : attr.nodeValue.ToString());
                }
            }
            return ret;
        }

        #endregion Attributes

        #region Script execution

        /// <summary>
        /// Runs the script in the document's window through IHTMLDocument2.parentWindow.execScript
        /// and returns what that call returns; language defaults to "JScript".
        /// </summary>
        public static object ExecuteScript(this HtmlDocument document, string script, string language = "JScript")
        {
            // The as cast yields null when DomDocument is not an IHTMLDocument2, and the next line
            // then throws NullReferenceException.
            var dom = document.DomDocument as IHTMLDocument2;
            var win = dom.parentWindow;
            return win.execScript(script, language);
        }

        /// <summary>
        /// Makes a value fit inside a single- or double-quoted script string literal; null passes
        /// through as null.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            if (value == null) { return null; }
            // Backslashes are doubled first so the ones added later are not doubled again: a'b
            // becomes a\'b, and a\b becomes a\\b.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #endregion Script execution

        #region Simulated actions

        public static void SimulateClickByID(this HtmlDocument document, string id)
        {
            // The id sits inside a single-quoted literal, which is why quotes in it have to be
            // escaped.
            ExecuteScript(document, $"document.getElementById('{EscapeScriptString(id)}').click()");
        }

        /// <summary>
        /// Clicks the match at position index among the elements with tagName, searched in the
        /// whole document or, when pid is given, under the element with that id.
        /// </summary>
        public static void SimulateClickByTagName(this HtmlDocument document, string tagName, string pid = null, int index = 0)
        {
            // index is an int, so it is interpolated into item(...) as it is with no escaping; the
            // string arguments are escaped.
            if (pid == null)
                ExecuteScript(document, $"document.getElementsByTagName(\"{EscapeScriptString(tagName)}\").item({index}).click()");
            else
                ExecuteScript(document, $"document.getElementById('{EscapeScriptString(pid)}').getElementsByTagName(\"{EscapeScriptString(tagName)}\").item({index}).click()");
        }

        public static void SimulateClickByClassName(this HtmlDocument document, string className, string pid = null, string tag = null, int index = 0)
        {
            // The element is looked up by id or name in the document's All collection, and the tag
            // search is scoped to it.
            // Without pid the whole body is searched, and without tag every element in it.
            var all = pid == null ? document.Body : document.All[pid];
            // An id not in the page leaves nothing to click.
            if (all == null) return;
            // With a tag, only descendants with that tag name are scanned; otherwise the All
            // collection of every descendant is scanned.
            var elements = tag == null ? all.All : all.GetElementsByTagName(tag);
            // i counts only the elements whose className matches, so index picks the match by
            // position: index 1 clicks the second matching element.
            int i = 0;
            foreach (HtmlElement e in elements)
            {
                // The className attribute must equal className as a whole: an element whose class
                // is "a b" does not match "a".
                if (e.GetAttribute("className") == className)
                {
                    if (i == index)
                    {
                        // The click is raised through the managed InvokeMember rather than script,
                        // and the loop stops after the first click.
                        e.InvokeMember("click");
                        break;
                    }
                    ++i;
                }
            }
        }

        public static void SimulateTextInputByTagName(this HtmlDocument document, string tagName, int index, string input)
        {
            // Assigns the element's value property; both tagName and input are escaped for
            // double-quoted literals, and index is inserted as a number.
            ExecuteScript(document, $@"document.getElementsByTagName(""{EscapeScriptString(tagName)}"").item({index}).value=""{EscapeScriptString(input)}""");
        }

        #endregion Simulated actions

        /// <summary>
        /// Copies the collection into an array at call time, so later changes to the page do not
        /// change the array's contents.
        /// </summary>
        public static HtmlElement[] ToArray(this HtmlElementCollection elementCollection)
        {
            int count = elementCollection.Count;
            HtmlElement[] elements = new HtmlElement[count];
            for (int i = 0; i < count; ++i)
            {
                // Elements are read by position, from 0 to Count - 1, so the array keeps the
                // collection's order.
                elements[i] = elementCollection[i];
            }
            return elements;
        }

        public static string GetSelectionHtml(this HtmlDocument document)
        {
            // The selection is read from the COM document, whose selection object produces a range
            // that is cast to IHTMLTxtRange; this overload returns its htmlText.
            var dom = (IHTMLDocument2)document.DomDocument;
            var selectionObj = dom.selection;
            var range = (IHTMLTxtRange)selectionObj.createRange();
            return range.htmlText;
        }

        /// <summary>
        /// Same range lookup as GetSelectionHtml, but this overload returns the range's plain text.
        /// </summary>
        public static string GetSelectionText(this HtmlDocument document)
        {
            var dom = (IHTMLDocument2)document.DomDocument;
            var selectionObj = dom.selection;
            var range = (IHTMLTxtRange)selectionObj.createRange();
            return range.text;
        }

        public static void CopySelection(this WebBrowser browser)
        {
            // The WebBrowser overload does nothing when no document is loaded; the HtmlDocument
            // overload below expects a document from the caller.
            if (browser.Document == null) return;
            browser.Document.ExecCommand("Copy", false, null);
        }

        public static void CopySelection(this HtmlDocument document)
        {
            // Runs the "Copy" command with no UI and no value on the document's current selection.
            document.ExecCommand("Copy", false, null);
        }

        public static void SelectAll(this WebBrowser browser)
        {
            if (browser.Document == null) return;
            // Does nothing when no document is loaded; otherwise selects the document's whole
            // content through the "SelectAll" command.
            browser.Document.ExecCommand("SelectAll", false, null);
        }

        public static void SelectAll(this HtmlDocument document)
        {
            // Same command as the WebBrowser overload, without the null-document check.
            document.ExecCommand("SelectAll", false, null);
        }

        #region Element searching

        /// <summary>
        /// Walks direct children or all descendants and gathers elements whose className equals
        /// className and that pass the optional checker; indexes then keeps matches by their
        /// ordinal.
        /// </summary>
        public static HtmlElement[] GetElementsByClassName(this HtmlElement element, string className, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            // onlyDirectChildren limits the scan to one level of the tree; otherwise every
            // descendant at any depth is scanned.
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    // The checker is an extra filter after the class test; a null checker accepts
                    // every element.
                    if (e.GetAttribute("className") == className && (checker == null || checker.Check(e)))
                    {
                        // found counts every match, kept or not, so indexes {0, 2} returns the
                        // first and third matches; with indexes null, all matches are returned.
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                // In the backward walk the count starts at the end of the collection, so ordinal 0
                // means the last matching element.
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (e.GetAttribute("className") == className && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Same as the single-name overload, except the class test is GeneralExtension.In applied
        /// to the element's className and classNames.
        /// </summary>
        public static HtmlElement[] GetElementsByClassName(this HtmlElement element, string[] classNames, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (GeneralExtension.In(e.GetAttribute("className"), classNames) && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (GeneralExtension.In(e.GetAttribute("className"), classNames) && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Returns the match whose ordinal equals index, counted in the chosen direction, and stops
        /// there; null when fewer than index + 1 elements match.
        /// </summary>
        public static HtmlElement GetElementByClassName(this HtmlElement element, string className, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int index = 0)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (e.GetAttribute("className") == className && (checker == null || checker.Check(e)))
                    {
                        // A negative index never equals found, so the walk runs to the end and
                        // returns null.
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (e.GetAttribute("className") == className && (checker == null || checker.Check(e)))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same gathering as GetElementsByClassName, with TagName compared to tagName by ordinal
        /// string equality.
        /// </summary>
        public static HtmlElement[] GetElementsByTagName(this HtmlElement element, string tagName, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (e.TagName == tagName && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (e.TagName == tagName && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Tag-name variant that tests the element's TagName against tagNames with
        /// GeneralExtension.In.
        /// </summary>
        public static HtmlElement[] GetElementsByTagName(this HtmlElement element, string[] tagNames, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (GeneralExtension.In(e.TagName, tagNames) && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (GeneralExtension.In(e.TagName, tagNames) && (checker == null || checker.Check(e)))
                    {
                        if (indexes == null || indexes.Contains(found)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Returns the element with tagName at ordinal index in the chosen direction, or null when
        /// there are not enough matches.
        /// </summary>
        public static HtmlElement GetElementByTagName(this HtmlElement element, string tagName, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, IChecker<HtmlElement> checker = null, int index = 0)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (e.TagName == tagName && (checker == null || checker.Check(e)))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (e.TagName == tagName && (checker == null || checker.Check(e)))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The checker alone decides a match here, so a null checker throws at the first Check
        /// call.
        /// </summary>
        public static HtmlElement[] GetElementsByChecker(this HtmlElement element, IChecker<HtmlElement> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e))
                    {
                        // Unlike the name-based searches, the index filter here goes through
                        // GeneralExtension.In rather than Contains.
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e))
                    {
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Returns the checker's match at ordinal index in the chosen direction, or null when there
        /// is none.
        /// </summary>
        public static HtmlElement GetElementByChecker(this HtmlElement element, IChecker<HtmlElement> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int index = 0)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The checker receives each element's OuterText; an ancestor's text includes its
        /// descendants' text, so a containment check can match an element and its ancestors too.
        /// </summary>
        public static HtmlElement[] GetElementsByCheckingText(this HtmlElement element, IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterText))
                    {
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterText))
                    {
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Single-result form of GetElementsByCheckingText: the match at ordinal index, or null.
        /// </summary>
        public static HtmlElement GetElementByCheckingText(this HtmlElement element, IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int index = 0)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterText))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterText))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as GetElementsByCheckingText, except the checker receives OuterHtml, the element's
        /// own tag and attributes with all its content.
        /// </summary>
        public static HtmlElement[] GetElementsByCheckingHtml(this HtmlElement element, IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int[] indexes = null)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            var ret = new List<HtmlElement>();
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterHtml))
                    {
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterHtml))
                    {
                        if (indexes == null || GeneralExtension.In(found, indexes)) { ret.Add(e); }
                        ++found;
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Single-result form of GetElementsByCheckingHtml: the match at ordinal index in the
        /// chosen direction, or null.
        /// </summary>
        public static HtmlElement GetElementByCheckingHtml(this HtmlElement element, IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDirectChildren = false, int index = 0)
        {
            var elements = onlyDirectChildren ? element.Children : element.All;
            int count = elements.Count;
            int found = 0;
            if (fromBeginningToEnd)
            {
                for (int i = 0; i < count; ++i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterHtml))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            else
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    var e = elements[i];
                    if (checker.Check(e.OuterHtml))
                    {
                        if (index == found) { return e; }
                        ++found;
                    }
                }
            }
            return null;
        }

        #endregion Element searching
    }
}
