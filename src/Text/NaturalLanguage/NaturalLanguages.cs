using System.Runtime.InteropServices;

namespace System.Text.NaturalLanguage
{
    public enum NaturalLanguages
    {
        English,
        Chinese
    }

    /// <summary>
    /// One word of the native segmenter's result: where it starts, its length and its part of
    /// speech.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct result_t
    {
        public int start;
        public int length;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string sPOS;
        public int iPOS;
        public int word_ID;
        public int word_type;
        public int weight;
    }
}
