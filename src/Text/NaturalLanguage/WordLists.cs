/*
 * Supplies four word lists, each read from its own data file through StreamEx whenever its
 * property is read. Nothing is cached, so every access opens and reads the file again. A caller
 * that needs a list often can keep the returned array instead of reading the property repeatedly.
 */
using System;
using System.IO;

namespace System.Text.NaturalLanguage
{
    public static class WordLists
    {
        public static String[] EasyWords
        {
            get
            {
                // The using block closes the stream once ReadStringList returns or throws, so no
                // file handle outlives the property read.
                using (FileStream fs = StreamEx.GetFileStream("msword.dat", FileMode.Open, FileAccess.Read))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] IntermediateWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("cet4word.dat", FileMode.Open, FileAccess.Read))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] DifficultWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("cet6words.dat", FileMode.Open, FileAccess.Read))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] HardWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("hardwords.dat", FileMode.Open, FileAccess.Read))
                {
                    return fs.ReadStringList(true);
                }
            }
        }
    }
}
