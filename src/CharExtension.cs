/*
 * Exposes char classification as extension methods, so callers can write c.IsDigit() instead of
 * char.IsDigit(c). Most members pass straight to the char static method of the same name. The
 * ASCII members test code ranges directly instead of Unicode categories.
 */
using System;

namespace System
{
    public static class CharExtension
    {
        public static bool IsWhiteSpace(this char c)
        {
            return char.IsWhiteSpace(c);
        }

        public static bool IsDigit(this char c)
        {
            return char.IsDigit(c);
        }

        public static bool IsLetter(this char c)
        {
            return char.IsLetter(c);
        }

        /// <summary>
        /// Only the 52 letters a to z and A to Z pass, so 'é' fails here but passes IsLetter.
        /// </summary>
        public static bool IsASCIILetter(this char c)
        {
            return (c <= 'z' && c >= 'a') || (c >= 'A' && c <= 'Z');
        }

        public static bool IsASCIILetterOrNumber(this char c)
        {
            return (c <= 'z' && c >= 'a') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }

        /// <summary>
        /// char is unsigned, so this holds for exactly the code points 0 through 127.
        /// </summary>
        public static bool IsASCII(this char c)
        {
            return c <= 127;
        }

        public static bool IsLetterOrDigit(this char c)
        {
            return char.IsLetterOrDigit(c);
        }

        public static bool IsUpper(this char c)
        {
            return char.IsUpper(c);
        }

        public static bool IsLower(this char c)
        {
            return char.IsLower(c);
        }

        public static bool IsPunctuation(this char c)
        {
            return char.IsPunctuation(c);
        }

        public static bool IsNumber(this char c)
        {
            return char.IsNumber(c);
        }
    }
}
