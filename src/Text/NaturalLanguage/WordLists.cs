using System;
using System.IO;

namespace System.Text.NaturalLanguage
{
    /// <summary>
    /// Each get reopens and rereads its file, so callers should keep the array they get instead of
    /// reading the property repeatedly.
    /// </summary>
    public static class WordLists
    {
        public static String[] EasyWords
        {
            get
            {
                // The file is opened read-write although it is only read, so a read-only file or a
                // file locked by another process makes the getter throw.
                using (FileStream fs = StreamEx.GetFileStream("msword.dat", FileMode.Open, FileAccess.ReadWrite))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] IntermediateWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("cet4word.dat", FileMode.Open, FileAccess.ReadWrite))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] DifficultWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("cet6words.dat", FileMode.Open, FileAccess.ReadWrite))
                {
                    return fs.ReadStringList(true);
                }
            }
        }

        public static String[] HardWords
        {
            get
            {
                using (FileStream fs = StreamEx.GetFileStream("hardwords.dat", FileMode.Open, FileAccess.ReadWrite))
                {
                    return fs.ReadStringList(true);
                }
            }
        }
    }
}
