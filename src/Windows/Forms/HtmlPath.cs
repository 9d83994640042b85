/*
 * Builds a reusable chain of element-selection steps and runs it against an HTML element tree.
 * Each Add method appends one segment to a linked list, recording a kind and a positional argument
 * array, and nothing is evaluated until GetElements is called. GetElements starts from a single
 * root element and applies the segments in insertion order to the whole current set, so each step
 * sees only what the step before it produced. Most steps collect new elements through lookups on
 * each current element, while the text and HTML contains steps keep or drop the current elements
 * themselves. Nested HtmlPath segments run recursively, with each current element as their root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// A path accumulates segments and is never reset, so segments added after a call to
    /// GetElements extend the chain for later calls.
    /// </summary>
    public class HtmlPath
    {
        /// <summary>
        /// The other HtmlPath is stored by reference, so segments added to it after this call still
        /// take part when this path is evaluated.
        /// </summary>
        public void AddPathSegment(HtmlPath pathSegment)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.Path,
                _arguments = new object[] { pathSegment }
            };
            _pathlist.AddLast(seg);
        }

        /// <summary>
        /// Every path in the array runs from the same current element, and their results are
        /// appended one after another in array order; an element found by two of the paths appears
        /// twice.
        /// </summary>
        public void AddUnifiedPathSegments(HtmlPath[] pathSegments)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.Paths,
                _arguments = new object[] { pathSegments }
            };
            _pathlist.AddLast(seg);
        }

        /// <summary>
        /// The single id is wrapped in an array so the ID branch in GetElements treats one id and
        /// many ids the same way.
        /// </summary>
        public void AddIDPath(string ID, bool onlyDirectChildren = false)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.ID,
                _arguments = new object[] { new string[] { ID }, onlyDirectChildren }
            };
            _pathlist.AddLast(seg);
        }
        public void AddIDPath(string[] IDs, bool onlyDirectChildren = false)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.ID,
                _arguments = new object[] { IDs, onlyDirectChildren }
            };
            _pathlist.AddLast(seg);
        }
        /// <summary>
        /// Unlike the overload that takes an array and a flag, this one always stores true, so
        /// lookups use Children rather than All.
        /// </summary>
        public void AddIDPath(params string[] IDs)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.ID,
                _arguments = new object[] { IDs, true }
            };
            _pathlist.AddLast(seg);
        }

        public void AddTagNamePath(string tagName, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            // Wraps the name in a one-element array and passes every other argument through
            // unchanged.
            AddTagNamePath(new string[] { tagName }, fromBeginningToEnd, onlyDriectChildren, checker, indexes);
        }

        /// <summary>
        /// The argument array is written as names, fromBeginningToEnd, onlyDriectChildren, checker,
        /// indexes, which are indexes 0 to 4 read by the TagName branch.
        /// </summary>
        public void AddTagNamePath(string[] tagNames, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.TagName,
                _arguments = new object[] { tagNames, fromBeginningToEnd, onlyDriectChildren, checker, indexes }
            };
            _pathlist.AddLast(seg);
        }

        public void AddClassNamePath(string className, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            AddClassNamePath(new string[] { className }, fromBeginningToEnd, onlyDriectChildren, checker, indexes);
        }

        /// <summary>
        /// Uses the same five-slot layout as the tag-name segment, read back by the ClassName
        /// branch.
        /// </summary>
        public void AddClassNamePath(string[] classNames, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, IChecker<HtmlElement> checker = null, int[] indexes = null)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.ClassName,
                _arguments = new object[] { classNames, fromBeginningToEnd, onlyDriectChildren, checker, indexes }
            };
            _pathlist.AddLast(seg);
        }

        public void AddTextPath(string text, bool onlyDriectChildren = false)
        {
            AddTextPath(new string[] { text }, onlyDriectChildren);
        }
        /// <summary>
        /// This step filters rather than searches: each current element is kept or dropped by its
        /// OuterText, and no other elements are added. With containsAny false, ContainsAll is used
        /// instead of ContainsAny.
        /// </summary>
        public void AddTextPath(string[] texts, bool onlyDriectChildren = false, bool containsAny = true)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.TextContains,
                _arguments = new object[] { texts, onlyDriectChildren, containsAny }
            };
            _pathlist.AddLast(seg);
        }

        public void AddHtmlPath(string html, bool onlyDriectChildren = false)
        {
            AddHtmlPath(new string[] { html }, onlyDriectChildren);
        }
        /// <summary>
        /// Same filtering as the text step but tested against OuterHtml, so tag names and attribute
        /// text can match as well as visible text.
        /// </summary>
        public void AddHtmlPath(string[] htmls, bool onlyDriectChildren = false, bool containsAny = true)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.HtmlContains,
                _arguments = new object[] { htmls, onlyDriectChildren, containsAny }
            };
            _pathlist.AddLast(seg);
        }

        public void AddCheckerPath(IChecker<HtmlElement> checker, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, int[] indexes = null)
        {
            // Checker segments put the checker first, as checker, fromBeginningToEnd,
            // onlyDriectChildren, indexes, unlike tag and class segments where the checker sits at
            // index 3.
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.ElementChecker,
                _arguments = new object[] { checker, fromBeginningToEnd, onlyDriectChildren, indexes }
            };
            _pathlist.AddLast(seg);
        }
        public void AddTextCheckerPath(IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, int[] indexes = null)
        {
            // Stores an IChecker of string; the TextChecker branch casts index 0 back to that type
            // with as, so a checker of another type would come back null.
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.TextChecker,
                _arguments = new object[] { checker, fromBeginningToEnd, onlyDriectChildren, indexes }
            };
            _pathlist.AddLast(seg);
        }
        public void AddHtmlCheckerPath(IChecker<string> checker, bool fromBeginningToEnd = true, bool onlyDriectChildren = false, int[] indexes = null)
        {
            _htmlPathSeg seg = new _htmlPathSeg()
            {
                _type = _htmlPathSegType.HtmlChecker,
                _arguments = new object[] { checker, fromBeginningToEnd, onlyDriectChildren, indexes }
            };
            _pathlist.AddLast(seg);
        }

        /// <summary>
        /// Each segment stores its arguments in _arguments by position. GetElements reads them back by
        /// the same indexes and casts, so the order written by the Add methods must stay in step
        /// with it.
        /// </summary>
        private LinkedList<_htmlPathSeg> _pathlist = new LinkedList<_htmlPathSeg>();
        /// <summary>
        /// Example: a tag segment for "div" then a class segment for "item". The set starts as
        /// [root]; the first step gathers the divs found under root, then the swap makes them
        /// current; the second step gathers the items under each div. Elements matched under two
        /// current elements are added twice, since no step removes duplicates. Once the set becomes
        /// empty every later step adds nothing, and an empty array is returned.
        /// </summary>
        public HtmlElement[] GetElements(HtmlElement rootElement)
        {
            List<HtmlElement> currentElements = new List<HtmlElement>();
            currentElements.Add(rootElement);

            // Results of the running step go into this list while currentElements is read, so a
            // step never sees its own output.
            List<HtmlElement> nextElements = new List<HtmlElement>();
            LinkedListNode<_htmlPathSeg> segnode = _pathlist.First;

            while (segnode != null)
            {
                _htmlPathSeg seg = segnode.Value;
                switch (seg._type)
                {
                    // ID step: for each current element, every id is looked up through Children
                    // when direct-only is set and through All otherwise.
                    case _htmlPathSegType.ID:
                        {
                            string[] currentids = seg._arguments[0] as string[];
                            bool onlyDirectChildrenID = (bool)seg._arguments[1];
                            // Results are grouped by current element first, then by the order of
                            // the ids.
                            if (onlyDirectChildrenID)
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    foreach (string Id in currentids)
                                        nextElements.Add(currentelem.Children[Id]);
                                }
                            else
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    foreach (string Id in currentids)
                                        nextElements.Add(currentelem.All[Id]);
                                }
                            // An id absent under an element gives no entry.
                            nextElements.RemoveAll(n => n == null);
                        }
                        break;
                    // TagName step: the whole lookup, including order, direct-child limit, checker
                    // and index selection, is delegated to GetElementsByTagName with the stored
                    // arguments.
                    case _htmlPathSegType.TagName:
                        {
                            string[] currenttagnames = seg._arguments[0] as string[];
                            bool fromBeginningToEndtag = (bool)seg._arguments[1];
                            bool onlyDriectChildrentag = (bool)seg._arguments[2];
                            // The checker and indexes are read with as, so a null stored by the
                            // Add method's defaults stays null here.
                            IChecker<HtmlElement> checker = seg._arguments[3] as IChecker<HtmlElement>;
                            int[] indexestag = seg._arguments[4] as int[];

                            foreach (HtmlElement currentelem in currentElements)
                            {
                                nextElements.AddRange(currentelem.GetElementsByTagName(currenttagnames, fromBeginningToEndtag, onlyDriectChildrentag, checker, indexestag));
                            }
                        }
                        break;
                    // ClassName step: mirrors the tag-name step through GetElementsByClassName,
                    // with the same argument layout.
                    case _htmlPathSegType.ClassName:
                        {
                            string[] currentclassnames = seg._arguments[0] as string[];
                            bool fromBeginningToEndclass = (bool)seg._arguments[1];
                            bool onlyDriectChildrenclass = (bool)seg._arguments[2];
                            IChecker<HtmlElement> checker = seg._arguments[3] as IChecker<HtmlElement>;
                            int[] indexesclass = seg._arguments[4] as int[];

                            foreach (HtmlElement currentelem in currentElements)
                            {
                                nextElements.AddRange(currentelem.GetElementsByClassName(currentclassnames, fromBeginningToEndclass, onlyDriectChildrenclass, checker, indexesclass));
                            }
                        }
                        break;
                    // TextContains step: tests each current element's OuterText and copies the
                    // matching elements unchanged into the next set.
                    case _htmlPathSegType.TextContains:
                        {
                            string[] contains = seg._arguments[0] as string[];
                            bool onlyDirectChildren = (bool)seg._arguments[1];
                            bool containsAny = (bool)seg._arguments[2];
                            if (containsAny)
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    if (currentelem.OuterText.ContainsAny(contains))
                                        nextElements.Add(currentelem);
                                }
                            else
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    if (currentelem.OuterText.ContainsAll(contains))
                                        nextElements.Add(currentelem);
                                }
                        }
                        break;
                    // HtmlContains step: same structure as the text step, using OuterHtml for the
                    // test.
                    case _htmlPathSegType.HtmlContains:
                        {
                            string[] contains = seg._arguments[0] as string[];
                            bool onlyDirectChildren = (bool)seg._arguments[1];
                            bool containsAny = (bool)seg._arguments[2];

                            if (containsAny)
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    if (currentelem.OuterHtml.ContainsAny(contains))
                                        nextElements.Add(currentelem);
                                }
                            else
                                foreach (HtmlElement currentelem in currentElements)
                                {
                                    if (currentelem.OuterHtml.ContainsAll(contains))
                                        nextElements.Add(currentelem);
                                }
                        }
                        break;
                    // TextChecker step: hands the string checker to GetElementsByCheckingText for
                    // each current element and appends everything it returns.
                    case _htmlPathSegType.TextChecker:
                        {
                            IChecker<string> checker = seg._arguments[0] as IChecker<string>;
                            bool fromBeginningtext = (bool)seg._arguments[1];
                            bool onlyDriecttext = (bool)seg._arguments[2];
                            int[] indexestext = seg._arguments[3] as int[];

                            foreach (HtmlElement currentelem in currentElements)
                            {
                                nextElements.AddRange(currentelem.GetElementsByCheckingText(checker, fromBeginningtext, onlyDriecttext, indexestext));
                            }
                        }
                        break;
                    // HtmlChecker step: as the text checker step but through
                    // GetElementsByCheckingHtml.
                    case _htmlPathSegType.HtmlChecker:
                        {
                            IChecker<string> checker = seg._arguments[0] as IChecker<string>;
                            bool fromBeginninghtml = (bool)seg._arguments[1];
                            bool onlyDirectChildrenhtml = (bool)seg._arguments[2];
                            int[] indexeshtml = seg._arguments[3] as int[];

                            foreach (HtmlElement currentelem in currentElements)
                            {
                                nextElements.AddRange(currentelem.GetElementsByCheckingHtml(checker, fromBeginninghtml, onlyDirectChildrenhtml, indexeshtml));
                            }
                        }
                        break;
                    // ElementChecker step: GetElementsByChecker receives an element checker and
                    // appends its results for each current element.
                    case _htmlPathSegType.ElementChecker:
                        {
                            IChecker<HtmlElement> checker = seg._arguments[0] as IChecker<HtmlElement>;
                            bool fromBeginningpath = (bool)seg._arguments[1];
                            bool onlyDriectpath = (bool)seg._arguments[2];
                            int[] indexespath = seg._arguments[3] as int[];

                            foreach (HtmlElement currentelem in currentElements)
                            {
                                nextElements.AddRange(currentelem.GetElementsByChecker(checker, fromBeginningpath, onlyDriectpath, indexespath));
                            }
                        }
                        break;
                    // Path step: the nested path is evaluated in full, starting from each current
                    // element as its own root, and all results are concatenated.
                    case _htmlPathSegType.Path:
                        {
                            HtmlPath path = seg._arguments[0] as HtmlPath;
                            foreach (var currentelem in currentElements)
                                nextElements.AddRange(path.GetElements(currentelem));
                        }
                        break;
                    // Paths step: for each current element, every path runs in array order, so
                    // results are grouped by element first and then by path.
                    case _htmlPathSegType.Paths:
                        {
                            HtmlPath[] pathes = seg._arguments[0] as HtmlPath[];
                            foreach (var currentelem in currentElements)
                            {
                                foreach (HtmlPath path in pathes)
                                    nextElements.AddRange(path.GetElements(currentelem));
                            }
                        }
                        break;
                }
                // The two lists swap roles instead of allocating a new list per step: the results
                // just built become the current set for the next segment.
                segnode = segnode.Next;
                {
                    var tmp = nextElements;
                    nextElements = currentElements;
                    currentElements = tmp;
                    // Clearing happens after the swap, so it empties the old current set, which is
                    // now the buffer for the next step, and leaves the new results intact.
                    nextElements.Clear();
                }
            }
            // With no segments the loop never runs, and the result holds only the root element.
            return currentElements.ToArray();
        }
    }

    /// <summary>
    /// Each value names one Add method family and picks the branch GetElements uses to read that
    /// segment's arguments.
    /// </summary>
    internal enum _htmlPathSegType
    {
        /// <summary>
        /// Stored by every AddIDPath overload, holding ids and a direct-children flag.
        /// </summary>
        ID,
        TagName,
        ClassName,
        /// <summary>
        /// Filter kinds: this value and HtmlContains keep or drop current elements rather than
        /// gathering new ones.
        /// </summary>
        TextContains,
        HtmlContains,
        TextChecker,
        HtmlChecker,
        ElementChecker,
        /// <summary>
        /// Path holds one nested HtmlPath, while Paths holds an array of them run from the same
        /// element.
        /// </summary>
        Path,
        Paths
    }

    /// <summary>
    /// One step of the chain. _type selects the branch in GetElements, and _arguments holds that
    /// branch's arguments in a fixed order.
    /// </summary>
    internal class _htmlPathSeg
    {
        internal _htmlPathSegType _type;
        /// <summary>
        /// Layouts by type: ID is ids then flag; TagName and ClassName are names,
        /// fromBeginningToEnd, direct-only, checker, indexes; both contains kinds are strings,
        /// direct-only, containsAny; the three checker kinds are checker, fromBeginningToEnd,
        /// direct-only, indexes; Path and Paths hold one value.
        /// </summary>
        internal object[] _arguments;
    }
}
