/*
 * Builds composable predicates: IChecker<T> objects can be combined with AND or OR, or as an OR of
 * AND groups, through CheckerEx. TextChecker factories return ITextChecker objects that wrap
 * string search or regex tests. Each factory stores its arguments in internal fields of a small
 * private class, whose Check method forwards them to a string extension at call time, so nothing
 * is evaluated when the checker is built. Combination short-circuits: evaluation stops at the
 * first checker that decides the result, so later checkers may never run. Checkers keep references
 * to the arrays passed in, so changing those arrays later changes what is checked.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// 任意数据对象检查接口
    /// </summary>
    public interface IChecker<T>
    {
        /// <summary>
        /// 检查给定的对象
        /// </summary>
        /// <param name="obj">要检查的对象</param>
        /// <returns>检查时候通过要求</returns>
        bool Check(T obj);
    }

    /// <summary>
    /// Binds an array to a fixed AND/OR choice so the pair can be passed around as one
    /// IChecker&lt;T&gt;; each call re-evaluates the array through CheckerEx.Check.
    /// </summary>
    class _relationMultiChecker<T> : IChecker<T>
    {
        //是并且还是并列
        bool _relation;
        IChecker<T>[] _checkers;

        public _relationMultiChecker(IChecker<T>[] checkers, bool checkerRelationIsAnd)
        {
            this._relation = checkerRelationIsAnd;
            this._checkers = checkers;
        }

        public bool Check(T obj)
        {
            return _checkers.Check(obj, _relation);
        }
    }

    /// <summary>
    /// Treats the outer array as alternatives and each inner array as a set that must all pass; for
    /// groups [[a, b], [c]] the result is (a &amp;&amp; b) || c.
    /// </summary>
    class _groupMultiChecker<T> : IChecker<T>
    {
        IChecker<T>[][] _checkers;
        public _groupMultiChecker(IChecker<T>[][] checkers)
        {
            this._checkers = checkers;
        }

        public bool Check(T obj)
        {
            return _checkers.Check(obj);
        }
    }

    /// <summary>
    /// 多任务数据检查管理器
    /// </summary>
    public static class CheckerEx
    {
        /// <summary>
        /// 创建一个多数据对象检查接口
        /// </summary>
        /// <param name="checkers">多个数据对象检查接口对象</param>
        /// <param name="checkerRelationIsAnd">这些接口的关系是与还是并列。若为true, 则传入检查器必须全部通过接口检查才能被认为检查通过；反之，只要有一个检查器认为对象检查通过，则接口就认为是通过了。此项为空则传入检查器的关系是与</param>
        /// <returns>对象检查接口</returns>
        public static IChecker<T> ToMultiChecker<T>(this IChecker<T>[] checkers, bool checkerRelationIsAnd = true)
        {
            return new _relationMultiChecker<T>(checkers, checkerRelationIsAnd);
        }

        /// <summary>
        /// 创建一个多数据对象检查接口.规则是在所有的传入检查器中去&或者的关系，先对传入的n个检查器进行与，然后得出一个结果，这样就会得道n个与之后的结果，然后将这些结果（n个结果）进行一次或的运算
        /// </summary>
        /// <param name="checkers">多个数据对象检查接口对象</param>
        public static IChecker<T> ToMultiChecker<T>(this IChecker<T>[][] checkers)
        {
            return new _groupMultiChecker<T>(checkers);
        }

        /// <summary>
        /// 检查给定的对象
        /// </summary>
        /// <param name="checkers">数据检查器</param>
        /// <param name="obj">要检查的对象</param>
        /// <param name="and">检查器之间是与还是并列关系，如true在检查的时候，一个检查器未通过，则立即返回未通过. false: 在检查的时候，只要有一个检查器通过，则立即返回通过。</param>
        /// <returns>检查时候通过要求</returns>
        public static bool Check<T>(this IChecker<T>[] checkers, T obj, bool and = true)
        {
            // A null array passes in both modes, but an empty array passes only in AND mode: with
            // and=true the loop finds no failure and returns true, while with and=false it finds
            // no success and returns false.
            if (checkers == null) { return true; }       //如果没有检查器，则认为是检查通过的
            if (and)
            {
                // Stops at the first failing checker, so the checkers after it are not called for
                // this object.
                foreach (var n in checkers)
                {
                    //判断一个就退出(对&符号结果的记录)
                    if (!n.Check(obj))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // Stops at the first passing checker; with [x, y, z] where y passes, z is never
                // called.
                foreach (var n in checkers)
                {
                    //判断一个即可(对||符号结果的记录)
                    if (n.Check(obj))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 检查给定的对象
        /// </summary>
        /// <param name="checkers">检查器组，组内检查器为与关系，只要有一组全部通过检查，即认为检查通过</param>
        /// <param name="obj">要检查的对象</param>
        /// <returns>检查时候通过要求</returns>
        public static bool Check<T>(this IChecker<T>[][] checkers, T obj)
        {
            // A null group list passes, but an empty one fails because no group can succeed; an
            // empty or null inner group passes because it is checked in AND mode.
            if (checkers == null) { return true; }
            foreach (var n in checkers)
            {
                // Each group is checked with the default and=true, so a group passes only when
                // every member passes.
                if (n.Check(obj))
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// Each text checker class stores the arguments from a TextChecker factory and forwards them
    /// unchanged to the matching string extension on every Check call.
    /// </summary>
    class _containsAnyValidator : ITextChecker
    {
        internal string[] _targets;
        internal int _startIndex;
        public bool Check(string text)
        {
            return text.ContainsAny(_targets, _startIndex);
        }
    }
    class _containsAllValidator : ITextChecker
    {
        internal string[] _targets;
        internal int _startIndex;
        public bool Check(string text)
        {
            return text.ContainsAll(_targets, _startIndex);
        }
    }
    class _containsAllSequentiallyValidator : ITextChecker
    {
        internal string[] _targets;
        internal int _startIndex;
        public bool Check(string text)
        {
            return text.ContainsAllSequentially(  _targets , _startIndex);
        }
    }
    /// <summary>
    /// Forwards the whole option object, including its Target and Mode, to ContainsByOption.
    /// </summary>
    class _optionValidator : ITextChecker
    {
        internal StringSearchOption _option;

        public bool Check(string text)
        {
            return text.ContainsByOption(_option);
        }
    }
    class _containsValidator : ITextChecker
    {
        internal string _target;
        internal int _startIndex;

        public bool Check(string text)
        {
            return text.Contains(_target, _startIndex);
        }
    }

    /// <summary>
    /// Runs three stages in order: cut the text at one of the removeAfter markers, require it to
    /// start with one of the trims prefixes and drop that prefix, then match the remainder against
    /// reg.
    /// </summary>
    class _cutTrimRegexValidator : ITextChecker
    {
        internal string[] removeAfter;
        internal string[] trims;
        internal string reg;

        public bool Check(string text)
        {
            //去掉指定的结尾部分
            if (removeAfter != null)
            {
                // This stage is skipped when removeAfter is null, so only the prefix and regex
                // stages apply.
                text = text.RemoveAfter(removeAfter, true);
            }
            // StartsWithAny is used as returning the matched prefix or null; null means no listed
            // prefix matched, and the text is rejected before the regex runs.
            var trimmed = text.StartsWithAny(trims);
            if (trimmed == null)
            {
                return false;
            }

            // Drops only the matched prefix; with trims ["No.", "#"] and text "#123", the regex
            // sees "123".
            text = text.Substring(trimmed.Length);
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }
    /// <summary>
    /// Runs the same stages as _cutTrimRegexValidator, but with a single removeAfter marker.
    /// </summary>
    class _cutOneTrimRegexValidator : ITextChecker
    {
        internal string removeAfter;
        internal string[] trims;
        internal string reg;

        public bool Check(string text)
        {
            //去掉指定的结尾部分
            if (removeAfter != null)
            {
                text = text.RemoveAfter(removeAfter, true);
            }
            var trimmed = text.StartsWithAny(trims);
            if (trimmed == null)
            {
                return false;
            }

            text = text.Substring(trimmed.Length);
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }
    /// <summary>
    /// Requires a single prefix: a plain StartsWith test replaces StartsWithAny, and the cut length
    /// is taken from trims itself.
    /// </summary>
    class _cutTrimOneRegexValidator : ITextChecker
    {
        internal string[] removeAfter;
        internal string trims;
        internal string reg;

        public bool Check(string text)
        {
            //去掉指定的结尾部分
            if (removeAfter != null)
            {
                text = text.RemoveAfter(removeAfter, true);
            }
            var trimmed = text.StartsWith(trims);
            if (!trimmed)
            {
                return false;
            }

            text = text.Substring(trims.Length);
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }
    /// <summary>
    /// Runs only the prefix and regex stages; with no cut stage, trailing text stays in what the
    /// regex sees.
    /// </summary>
    class _trimRegexValidator : ITextChecker
    {
        internal string[] trims;
        internal string reg;

        public bool Check(string text)
        {
            var trimmed = text.StartsWithAny(trims);
            if (trimmed == null)
            {
                return false;
            }

            text = text.Substring(trimmed.Length);
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }
    /// <summary>
    /// Single-prefix form of _trimRegexValidator: with trims "ID:", the text "ID:42" passes "42" to
    /// the regex, while "42" alone is rejected.
    /// </summary>
    class _trimOneRegexValidator : ITextChecker
    {
        internal string trims;
        internal string reg;

        public bool Check(string text)
        {
            var trimmed = text.StartsWith(trims);
            if (!trimmed)
            {
                return false;
            }

            text = text.Substring(trims.Length);
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }
    /// <summary>
    /// Runs only the regex stage: the whole text is passed to REGConformsTo with
    /// RegexOptions.Compiled.
    /// </summary>
    class _regexValidator : ITextChecker
    {
        internal string reg;
        public bool Check(string text)
        {
            return text.REGConformsTo(reg, RegexOptions.Compiled);                 //返回检查是否合法的数据
        }
    }

    /// <summary>
    /// OR-combines text checkers and stops at the first one that passes; an empty array yields
    /// false.
    /// </summary>
    class _anyValidator : ITextChecker
    {
        internal ITextChecker[] _validators;
        public bool Check(string text)
        {
            foreach (var n in _validators)
            {
                if (n.Check(text))
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// 文本正确性检查工具
    /// </summary>
    public class TextChecker
    {
        /// <summary>
        /// The private constructor means the type is used only through its static factories.
        /// </summary>
        private TextChecker() { }

        /// <summary>
        /// 创建一个根据给出的条件删除前部后部并且根据正则表达式检查删除后的文本的检查器 
        /// </summary>
        /// <param name="removeAfter">先进行后段剪切</param>
        /// <param name="trimStart">后检查开头</param>
        /// <param name="pattern">最后检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string[] removeAfter, string[] trimStart, string pattern)
        {
            // The checker keeps the caller's arrays by reference and does not copy them.
            return new _cutTrimRegexValidator()
            {
                reg = pattern,
                removeAfter = removeAfter,
                trims = trimStart
            };
        }
        /// <summary>
        /// 创建一个根据给出的条件删除前部后部并且根据正则表达式检查删除后的文本的检查器 
        /// </summary>
        /// <param name="removeAfter">先进行后段剪切</param>
        /// <param name="trimStart">后检查开头</param>
        /// <param name="pattern">最后检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string removeAfter, string[] trimStart, string pattern)
        {
            return new _cutOneTrimRegexValidator()
            {
                reg = pattern,
                removeAfter = removeAfter,
                trims = trimStart
            };
        }
        /// <summary>
        /// 创建一个根据给出的条件删除前部后部并且根据正则表达式检查删除后的文本的检查器 
        /// </summary>
        /// <param name="removeAfter">先进行后段剪切</param>
        /// <param name="trimStart">后检查开头</param>
        /// <param name="pattern">最后检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string[] removeAfter, string trimStart, string pattern)
        {
            return new _cutTrimOneRegexValidator()
            {
                reg = pattern,
                removeAfter = removeAfter,
                trims = trimStart
            };
        }
        /// <summary>
        /// 创建一个根据给出的条件删除前部并且根据正则表达式检查删除后的文本的检查器 
        /// </summary>
        /// <param name="trimStart">先检查开头</param>
        /// <param name="pattern">最后检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string[] trimStart, string pattern)
        {
            return new _trimRegexValidator()
            {
                reg = pattern,
                trims = trimStart
            };
        }
        /// <summary>
        /// 创建一个根据给出的条件删除前部并且根据正则表达式检查删除后的文本的检查器 
        /// </summary>
        /// <param name="trimStart">先检查开头</param>
        /// <param name="pattern">最后检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string trimStart, string pattern)
        {
            return new _trimOneRegexValidator()
            {
                reg = pattern,
                trims = trimStart
            };
        }

        /// <summary>
        /// 创建一个根据正则表达式检查文本的检查器 
        /// </summary>
        /// <param name="pattern">检查正则表达式</param>
        /// <returns></returns>
        public static ITextChecker REGCreate(string pattern)
        {
            return new _regexValidator()
            {
                reg = pattern
            };
        }

        /// <summary>
        /// 创建一个综合性质的检查器
        /// </summary>
        /// <param name="validators">提供的检查器数组</param>
        /// <returns>检查器</returns>
        public static ITextChecker Create(params ITextChecker[] validators)
        {
            // Unlike CheckerEx.ToMultiChecker, this combination is always OR; calling it with no
            // arguments gives an empty array and a checker that always fails.
            return new _anyValidator() { _validators = validators };
        }

        /// <summary>
        /// 把字符串匹配的规则和需要的内容传入到委托里面
        /// </summary>
        /// <param name="targets">字符串组</param>
        /// <param name="mode">字符串匹配模式，匹配数组内的任意内容(Any); 匹配数组内的全部内容(All); 按顺序匹配数组内的全部内容(SequentialAll)</param>
        /// <param name="startIndex">从哪个位置开始匹配</param>
        public static ITextChecker Create(string[] targets, StringSearchMode mode, int startIndex = 0)
        {
            // The mode chooses which extension the checker calls later: ContainsAny, ContainsAll
            // or ContainsAllSequentially, each given the same startIndex.
            switch (mode)
            {
                case StringSearchMode.Any:
                    //返回检查器
                    return new _containsAnyValidator()
                    {
                        _targets = targets,
                        _startIndex = startIndex
                    };
                case StringSearchMode.All:
                    //返回检查器
                    return new _containsAllValidator()
                    {
                        _targets = targets,
                        _startIndex = startIndex
                    };
                case StringSearchMode.SequentialAll:
                    //返回检查器
                    return new _containsAllSequentiallyValidator()
                    {
                        _targets = targets,
                        _startIndex = startIndex
                    };
                default:
                    // A mode value outside the three cases returns null instead of a checker, so
                    // callers should expect a null result.
                    return null;
            }
        }

        /// <summary>
        /// 创建一个使用String match option开关的检查器
        /// </summary>
        /// <param name="targets">字符串组</param>
        /// <param name="option">检查器的匹配方式</param>
        public static ITextChecker Create(string[] targets, StringSearchOption option)
        {
            //返回一个封装好内容的检查器
            // The checker keeps its own copy, so the caller's option is left as it is.
            return new _optionValidator()
            {
                 _option = new StringSearchOption()
                 {
                     StartPosition = option.StartPosition,
                     StartIndicator = option.StartIndicator,
                     EndIndicator = option.EndIndicator,
                     Target = targets,
                     Mode = option.Mode
                 }
            };
        }

        /// <summary>
        /// 创建一个搜索一个在给定的字符串是否是目标字符串的一部分的检查器
        /// </summary>
        /// <param name="target">目标字符串</param>
        /// <param name="startIndex">开始搜索的位置</param>
        public static ITextChecker Create(string target, int startIndex)
        {
            // startIndex is passed on to the Contains extension used by _containsValidator.
            return new _containsValidator()
            {
                _target = target ,
                _startIndex = startIndex
            };
        }
    }
}
