using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Example
{
    // A few of the library's jobs, each printing its result.
    static class Program
    {
        static void Main()
        {
            var ranges = new uint[] { 1, 2, 3, 7, 8, 10 }.ToRanges();
            Console.WriteLine("ranges: " + string.Join(" ", ranges.Select(r => r.LowerBound + ".." + r.UpperBound)));

            var checker = TextChecker.REGCreate(new[] { "http://", "https://" }, @"[a-z.]+/.*");
            Console.WriteLine("url check: " + checker.Check("https://example.org/page"));

            Console.WriteLine("int[][]: " + string.Join(" | ", ((int[][])"1,2;3,4".ConvertTo(typeof(int[][]))).Select(a => string.Join(",", a))));

            var ms = new MemoryStream();
            ms.WriteStringList(new[] { "alpha", "beta" });
            ms.SeekToBegin();
            Console.WriteLine("stream round trip: " + string.Join(",", ms.ReadStringList()));
        }
    }
}
