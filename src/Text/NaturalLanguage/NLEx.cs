using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;  

namespace System.Text.NaturalLanguage   //这个命名空间目前就是为了引入Language一致性。
{
    /// <summary>
    /// Static wrapper over the native segmenter; Init runs in the static constructor and Exit is
    /// left to the caller.
    /// </summary>
    public static class NLEx
    {
        /// <summary>
        /// The native DLL is loaded by file name from the usual search path; every import here uses
        /// Cdecl and ANSI strings, which must match the library's exports.
        /// </summary>
        const string path = "ICTCLAS2011.dll"; //DLL

        /// <summary>
        /// 对Unmanaged的组件进行初始化
        /// </summary>  
        /// <param name="sInitDirPath">其实参数Data目录的父目录</param>  
        /// <param name="encoding">编码的方式</param>  
        /// <returns></returns>  
        [DllImport(path, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public extern static bool ICTCLAS_Init(String sInitDirPath, Int32 encoding);

        /// <summary>
        /// 对段落文本进行分词与词性标注
        /// </summary>  
        /// <param name="sParagraph">以'\0'为结束的字符串指针（在.Net中，为字符数组）</param>  
        /// <param name="bPOStagged">对分词后是否进行词性标注。0：仅分词，1：分词并标注</param>  
        /// <param name="sResult">传入的存储空间，用来存储划痕后的结果</param>  
        /// <returns>划分结果的指针</returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ICTCLAS_ParagraphProcessE(String sParagraph, StringBuilder sResult, Int32 bPOStagged);

        /// <summary>
        /// 从物理内存中删除组件，释放资源，与Init对应
        /// </summary>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ICTCLAS_Exit();

        /// <summary>
        /// 读取用户自定义词典
        /// </summary>  
        /// <param name="sFilename">字典文件的存放目录</param>  
        /// <returns>导入的单词数</returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ICTCLAS_ImportUserDict(String sFilename);

        /// <summary>
        /// 对文件进行分词及词性标注处理(与下边的方法相比，方法的结果会保留原来文件的段落，但是不直接返回字符串)
        /// </summary>  
        /// <param name="sSrcFilename">原来源文件</param>  
        /// <param name="sDestFilename">源文档采用POS进行划分后的文档</param>  
        /// <param name="bPOStagged">最终类型: 0: 不标注词性; 1: 标注词性</param>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ICTCLAS_FileProcess(String sSrcFilename, String sDestFilename, Int32 bPOStagged);

        /// <summary>
        /// 对文件进行分词及词性标注。不保留段落信息
        /// </summary>  
        /// <param name="sSrcFilename">源文档</param>  
        /// <param name="sDestFilename">源文档采用POS进行划分后的文档</param>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ICTCLAS_FileProcessEx(string sSrcFilename, string sDestFilename);

        /// <summary>
        /// 获取DLL分析之后的总词数(内部保留的结果词数)
        /// </summary>  
        /// <param name="sParagraph">分析的源文本</param>  
        /// <returns>总词数(内部保留的结果词数)</returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ICTCLAS_GetParagraphProcessAWordCount")]
        static extern int ICTCLAS_GetParagraphProcessAWordCount(String sParagraph);

        /// <summary>
        /// 返回处理结果(词，词性，自定义的类型)
        /// </summary>  
        /// <param name="nCount">这个长度，其实就是ICTCLAS_GetParagraphProcessAWordCount分析出来的词数</param>  
        /// <param name="result">作为结果返回的</param>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void ICTCLAS_ParagraphProcessAW(int nCount, [Out, MarshalAs(UnmanagedType.LPArray)] result_t[] result);//这种数组结构，等于.Net中的类型List<result_t>

        /// <summary>
        /// 添加用户词典，但是自定义的词性）
        /// </summary>  
        /// <param name="sWord"></param>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int ICTCLAS_AddUserWord(string sWord);

        /// <summary>
        /// 保存用户词典（使用动态链接库的API方法）
        /// </summary>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int ICTCLAS_SaveTheUsrDic();

        /// <summary>
        /// 删除单个用户自定义的词
        /// </summary>  
        /// <param name="sWord"></param>  
        /// <returns></returns>  
        [DllImport(path, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int ICTCLAS_DelUsrWord(string sWord);

        /// <summary>
        /// Runs once before the first use of any member; a failed init only prints a message, so
        /// later native calls proceed on an uninitialized library.
        /// </summary>
        static NLEx()
        {
            //初始化ICTCLAS DLL
            if (!ICTCLAS_Init("", 0))
            {
                Console.WriteLine("Init ICTCLAS failed!");
            }
        }

        /// <summary>
        /// Returns an array of words from the string.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public static string[] GetWords(this String str, NaturalLanguages language)
        {
            switch (language)
            {
                case NaturalLanguages.English:
                    // Runs of letters or digits, with an apostrophe inside a word kept: "don't".
                    return Text.RegularExpressions.Regex.Matches(str, @"[\p{L}\d]+(?:'\p{L}+)?").Cast<Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();

                case NaturalLanguages.Chinese:
                    // The segmenter separates the words with spaces; UTF-8 takes up to 4 bytes a
                    // character.
                    var result = new StringBuilder(str.Length * 5 + 16);
                    ICTCLAS_ParagraphProcessE(str, result, 0);
                    return result.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                default:
                    return null;

            }
        }
    }
}
