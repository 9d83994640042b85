using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// A checker of texts; TextChecker creates them.
    /// </summary>
    public interface ITextChecker : IChecker<string>
    {
    }

    public enum StringSearchMode : byte
    {
        /// <summary>Any one of the targets.</summary>
        Any,
        /// <summary>All of the targets, in any order.</summary>
        All,
        /// <summary>All of the targets, one after another in the given order.</summary>
        SequentialAll
    }

    /// <summary>
    /// Searches for Target by Mode in the text from StartPosition on, after StartIndicator and
    /// before EndIndicator where they are given.
    /// </summary>
    public class StringSearchOption
    {
        public int StartPosition;
        public string StartIndicator;
        public string EndIndicator;
        public string[] Target;
        public StringSearchMode Mode;
    }

    /// <summary>
    /// Retrieves the text from StartIndex on that lies between one of StartIndicator and one of
    /// EndIndicator, after Locator and before Boundary where they are given, at most
    /// MaximumReturn characters long when it is positive.
    /// </summary>
    public class StringRetrievalOption
    {
        public int StartIndex;
        public int MaximumReturn;
        public bool IncludeStartIndicator;
        public bool IncludeEndIndicator;
        public string Locator;
        public string Boundary;
        public string[] StartIndicator;
        public string[] EndIndicator;
    }

    public enum SpecialStringSplit
    {
        /// <summary>
        /// Each run of ASCII characters is one part and each other character a part of its own.
        /// </summary>
        SplitASCIIPartsAndNonASCIIPartsAlsoSplitNonASCIIPartsToChars
    }

    /// <summary>
    /// Where IndexOfAny found one of its targets.
    /// </summary>
    public class StringIndexResult
    {
        public int Position { get; internal set; }
    }

    public static class StringEx
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsNullOrEmptyOrBlank(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public static bool Contains(this string text, string target, int start)
        {
            return text.IndexOf(target, start, StringComparison.Ordinal) >= 0;
        }

        public static bool ContainsAny(this string text, string[] targets, int start = 0)
        {
            foreach (var t in targets)
                if (text.Contains(t, start)) return true;
            return false;
        }

        public static bool ContainsAll(this string text, string[] targets, int start = 0)
        {
            foreach (var t in targets)
                if (!text.Contains(t, start)) return false;
            return true;
        }

        public static bool ContainsAllSequentially(this string text, string[] targets, int start = 0)
        {
            foreach (var t in targets)
            {
                int i = text.IndexOf(t, start, StringComparison.Ordinal);
                if (i < 0) return false;
                start = i + t.Length;
            }
            return true;
        }

        public static bool ContainsByOption(this string text, StringSearchOption option)
        {
            int start = option.StartPosition;
            if (!option.StartIndicator.IsNullOrEmpty())
            {
                int i = text.IndexOf(option.StartIndicator, start, StringComparison.Ordinal);
                if (i < 0) return false;
                start = i + option.StartIndicator.Length;
            }
            if (!option.EndIndicator.IsNullOrEmpty())
            {
                int i = text.IndexOf(option.EndIndicator, start, StringComparison.Ordinal);
                if (i < 0) return false;
                text = text.Substring(0, i);
            }
            switch (option.Mode)
            {
                case StringSearchMode.All: return text.ContainsAll(option.Target, start);
                case StringSearchMode.SequentialAll: return text.ContainsAllSequentially(option.Target, start);
                default: return text.ContainsAny(option.Target, start);
            }
        }

        /// <summary>
        /// Cuts the text at the first occurrence of the marker; the marker itself stays when
        /// keepMarker is true. Unchanged when the marker is absent.
        /// </summary>
        public static string RemoveAfter(this string text, string marker, bool keepMarker = false)
        {
            int i = text.IndexOf(marker, StringComparison.Ordinal);
            if (i < 0) return text;
            return text.Substring(0, keepMarker ? i + marker.Length : i);
        }

        /// <summary>
        /// Cuts the text at the first occurrence of any of the markers.
        /// </summary>
        public static string RemoveAfter(this string text, string[] markers, bool keepMarker = false)
        {
            foreach (var m in markers)
                text = text.RemoveAfter(m, keepMarker);
            return text;
        }

        /// <summary>
        /// Removes the text up to and including the first occurrence of the marker.
        /// </summary>
        public static string RemoveBefore(this string text, string marker)
        {
            int i = text.IndexOf(marker, StringComparison.Ordinal);
            return i < 0 ? text : text.Substring(i + marker.Length);
        }

        public static string RemoveBefore(this string text, string[] markers)
        {
            foreach (var m in markers)
                text = text.RemoveBefore(m);
            return text;
        }

        /// <summary>
        /// The first of the prefixes that the text starts with, or null.
        /// </summary>
        public static string StartsWithAny(this string text, string[] prefixes)
        {
            foreach (var p in prefixes)
                if (text.StartsWith(p, StringComparison.Ordinal)) return p;
            return null;
        }

        /// <summary>
        /// Whether the whole text matches the pattern.
        /// </summary>
        public static bool REGConformsTo(this string text, string pattern, RegexOptions options)
        {
            var m = Regex.Match(text, pattern, options);
            return m.Success && m.Index == 0 && m.Length == text.Length;
        }

        /// <summary>
        /// Splits the text, keeping with each part the separator that ended it (0 for the last).
        /// </summary>
        public static StringSplitResult[] SplitPreservingSeparators(this string text, char[] separators, StringSplitOptions options)
        {
            var ret = new List<StringSplitResult>();
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char sep = i < text.Length ? text[i] : (char)0;
                if (i < text.Length && Array.IndexOf(separators, sep) < 0) continue;
                if (i > start || options != StringSplitOptions.RemoveEmptyEntries)
                    ret.Add(new StringSplitResult(text.Substring(start, i - start), sep));
                start = i + 1;
            }
            return ret.ToArray();
        }

        public static bool ContainsOnlyASCIIs(this string text)
        {
            foreach (var c in text)
                if (c > 127) return false;
            return true;
        }

        public static string[] Split(this string text, SpecialStringSplit mode)
        {
            var ret = new List<string>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] <= 127) continue;
                if (i > start) ret.Add(text.Substring(start, i - start));
                ret.Add(text[i].ToString());
                start = i + 1;
            }
            if (start < text.Length) ret.Add(text.Substring(start));
            return ret.ToArray();
        }

        public static int ToInt32(this string text)
        {
            return int.Parse(text.Trim());
        }

        /// <summary>
        /// Trims every item in place and returns the same array.
        /// </summary>
        public static string[] TrimAll(this string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
                if (texts[i] != null) texts[i] = texts[i].Trim();
            return texts;
        }

        /// <summary>
        /// Splits at the first separator: "a:b:c" with ':' gives ("a", "b:c"); no separator
        /// gives (text, null).
        /// </summary>
        public static Pair<string> BiSplit(string text, char separator)
        {
            int i = text.IndexOf(separator);
            if (i < 0) return new Pair<string>(text, null);
            return new Pair<string>(text.Substring(0, i), text.Substring(i + 1));
        }

        /// <summary>
        /// The first text that the option describes, as a slice of the source, or null.
        /// </summary>
        public static SubString RetrieveFirst(string text, StringRetrievalOption option)
        {
            int pos = option.StartIndex;
            int limit = text.Length;
            if (!option.Locator.IsNullOrEmpty())
            {
                pos = text.IndexOf(option.Locator, pos, StringComparison.Ordinal);
                if (pos < 0) return null;
                pos += option.Locator.Length;
            }
            if (!option.Boundary.IsNullOrEmpty())
            {
                int b = text.IndexOf(option.Boundary, pos, StringComparison.Ordinal);
                if (b >= 0) limit = b;
            }
            int start = pos;
            if (option.StartIndicator != null && option.StartIndicator.Length > 0)
            {
                int len;
                start = _indexOfAny(text, option.StartIndicator, pos, limit, out len);
                if (start < 0) return null;
                if (!option.IncludeStartIndicator) start += len;
            }
            int end = limit;
            if (option.EndIndicator != null && option.EndIndicator.Length > 0)
            {
                int len;
                end = _indexOfAny(text, option.EndIndicator, start, limit, out len);
                if (end < 0) return null;
                if (option.IncludeEndIndicator) end += len;
            }
            if (option.MaximumReturn > 0 && end - start > option.MaximumReturn)
                end = start + option.MaximumReturn;
            return new SubString(text, start, end, false);
        }

        static int _indexOfAny(string text, string[] targets, int start, int limit, out int length)
        {
            int best = -1;
            length = 0;
            foreach (var t in targets)
            {
                int i = text.IndexOf(t, start, StringComparison.Ordinal);
                if (i >= 0 && i + t.Length <= limit && (best < 0 || i < best))
                {
                    best = i;
                    length = t.Length;
                }
            }
            return best;
        }

        public static string Scan(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// "true"/"false" in any case, or a number (non-zero is true); a blank text is false.
        /// </summary>
        public static bool ToBoolean(string text)
        {
            if (text.IsNullOrEmptyOrBlank()) return false;
            text = text.Trim();
            bool b;
            if (bool.TryParse(text, out b)) return b;
            return long.Parse(text) != 0;
        }

        /// <summary>
        /// The hash of the part of the text, equal to the hash of that part as a string.
        /// </summary>
        public static int GetHashCode(string text, int start, int length)
        {
            return text.Substring(start, length).GetHashCode();
        }

        /// <summary>
        /// The parts of the text between delimiters, each ending with its delimiter when
        /// includeDelimiter is true; a blank last part is left out.
        /// </summary>
        public static IEnumerator<string> GetEnumerator(this string text, string delimiter, bool includeDelimiter)
        {
            int start = 0;
            while (start < text.Length)
            {
                int i = text.IndexOf(delimiter, start, StringComparison.Ordinal);
                if (i < 0)
                {
                    var last = text.Substring(start);
                    if (!last.IsNullOrEmptyOrBlank()) yield return last;
                    yield break;
                }
                yield return text.Substring(start, (includeDelimiter ? i + delimiter.Length : i) - start);
                start = i + delimiter.Length;
            }
        }

        /// <summary>
        /// The first position where any of the targets occurs, or null.
        /// </summary>
        public static StringIndexResult IndexOfAny(this string text, string[] targets)
        {
            int len;
            int i = _indexOfAny(text, targets, 0, text.Length, out len);
            return i < 0 ? null : new StringIndexResult() { Position = i };
        }
    }
}
