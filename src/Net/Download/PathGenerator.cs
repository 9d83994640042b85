using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Net.Download
{
    /// <summary>
    /// Generates a path based on the input url, in which the returned elements in the path can be replaced with your own elements in routine.
    /// </summary>
    public class PathGenerator : IUrlPathConverter<StringSplitResult>
    {
        /// <summary>
        /// When set, the GetPath method uses this field when splitting the url.
        /// </summary>
        public char[] Separators { get; set; }
        /// <summary>
        /// When set, the GetPath method ignores all the characters by the strings before the first appearance of this property in the input url.
        /// </summary>
        public string[] RemoveBefore { get; set; }
        /// <summary>
        /// When set, the GetPath method ignores all the characters by the strings after the last appearance of this property in the input url.
        /// </summary>
        public string[] RemoveAfter { get; set; }
        /// <summary>
        /// When set, if the last part of the path (the file name) is encoded differently, each character of the last path is saved as the path.
        /// This is useful when the URL is encoded with other charsets and the last two parts of the url is texts: keywords uic?name=brand+their+keywords
        /// </summary>
        public bool ResolveLastPath { get; set; }

        /// <summary>
        /// Generates a path by the input url.
        /// </summary>
        /// <param name="url">The input url</param>
        /// <returns>A StringSplitResult array which is the path.</returns>
        public virtual StringSplitResult[] GetPath(string url)
        {
            // Without RemoveBefore, "://" is used as the marker, so the scheme part is ignored.
            if (RemoveBefore == null || RemoveBefore.Length == 0)
                url = url.RemoveBefore("://");
            else
                url = url.RemoveBefore(RemoveBefore);

            if (RemoveAfter != null && RemoveAfter.Length > 0)
                url = url.RemoveAfter(RemoveAfter);

            StringSplitResult[] parts;
            // With no Separators set, the url is split on '/'. Empty pieces are dropped.
            if (Separators != null && Separators.Length > 0)
                parts = url.SplitPreservingSeparators(Separators, StringSplitOptions.RemoveEmptyEntries);
            else
                parts = url.SplitPreservingSeparators(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Last throws if the split produced no parts, for example when nothing is left of the
            // url after trimming.
            var lastPart = parts.Last();

            // Only a last part with no separator after it and some non-ASCII text is resolved. If
            // splitting it gives a single piece, the original path is kept.
            if (ResolveLastPath && lastPart.Separator == '\0' && !lastPart.Text.ContainsOnlyASCIIs())
            {
                List<StringSplitResult> newParts = new List<StringSplitResult>();

                // All parts but the last are copied, and the pieces of the last part take its
                // place.
                newParts.AddRange(parts, 0, parts.Length - 1);

                string[] pieces = lastPart.Text.Split(SpecialStringSplit.SplitASCIIPartsAndNonASCIIPartsAlsoSplitNonASCIIPartsToChars);
                if (pieces.Length > 1)
                {
                    foreach (var piece in pieces)
                    {
                        newParts.Add(new StringSplitResult(piece));
                    }
                    parts = newParts.ToArray();
                }
            }

            return parts;
        }

        /// <summary>
        /// Restores the path to previous url.
        /// </summary>
        public virtual string GetUrl(StringSplitResult[] path)
        {
            // Parts are joined as their ToString gives them, and null entries are skipped. Text
            // removed by RemoveBefore and RemoveAfter is not restored.
            StringBuilder sb = new StringBuilder();
            foreach (var i in path)
            {
                if (i != null)
                    sb.Append(i.ToString());
            }

            return sb.ToString();
        }
    }
}
