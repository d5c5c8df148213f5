/*
 * Checks static helpers in Util: file search with folder and recursion flags, rounding to a number
 * of decimals in three modes, wildcard matching, lenient conversions with fallbacks, and substring
 * helpers.
 */
using System;
using System.IO;
using System.Linq;
using Helpers;
using Xunit;

namespace Tests
{
    public class UtilTests
    {
        [Fact]
        public void FindPathsInFolderAndSubfolders()
        {
            string dir = Books.Dir();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.xls"), "");
            File.WriteAllText(Path.Combine(dir, "sub", "b.xls"), "");
            File.WriteAllText(Path.Combine(dir, "c.txt"), "");
            // By default only files in the top folder count. The fourth argument adds subfolders,
            // and the third returns folders instead of files.
            Assert.Equal(new[] { "a.xls" }, Util.FindPaths(dir, "*.xls").Select(Path.GetFileName));
            Assert.Equal(new[] { "a.xls", "b.xls" }, Util.FindPaths(dir, "*.xls", false, true).Select(Path.GetFileName));
            Assert.Equal(new[] { "sub" }, Util.FindPaths(dir, "*", true).Select(Path.GetFileName));
        }

        [Fact]
        public void RoundingAndConversions()
        {
            // 2.567 rounds down to 2.56, and -2.561 rounds up to -2.57, away from zero. Values
            // already at the precision, such as 0.29 and 1.1, must stay unchanged.
            Assert.Equal(2.56, Util.RoundDown(2.567, 2));
            Assert.Equal(-2.57, Util.RoundUp(-2.561, 2));
            Assert.Equal(0.29, Util.RoundDown(0.29, 2));
            Assert.Equal(1.1, Util.RoundUp(1.1, 2));
            // "?" matches one character and "*" any run of characters. The match must cover the
            // whole string, and "(" counts as a plain character.
            Assert.True(Util.IsLike("abc", "a?c") && !Util.IsLike("xabc", "a*"));
            Assert.True(Util.IsLike("f(1.xls", "f(*.xls") && !Util.IsLike("abxls", "*.xls"));
            Assert.Equal(12345678901L, Util.ToLong("12345678901"));
            // "1.5" is not an integer, so the result is 0, with no rounding.
            Assert.Equal(0, Util.ToInt("1.5"));
            Assert.Equal(0.5, Util.ToDouble("0.5"));
            Assert.Equal(0, Util.ToDouble("abc"));
            Assert.Equal(new DateTime(2026, 12, 13), Util.ToDate("2026/12/13"));
            // Unparseable text falls back to a fixed default date.
            Assert.Equal(new DateTime(1900, 1, 1), Util.ToDate("abc"));
            // Mid's start is 1-based: start 2 with length 3 gives "bcd", and without a length it
            // runs to the end.
            Assert.Equal("bcd|bc|ab|ef", string.Join("|", Util.Mid("abcdef", 2, 3), Util.Mid("abc", 2), Util.Left("abc", 2), Util.Right("abcdef", 2)));
            Util.DoEvents();
        }

        [Fact]
        public void RoundHalfRoundsHalfUp()
        {
            // 0.125 and 1.005 are not exact in binary, yet they are still expected to round half
            // up.
            Assert.Equal(3, Util.RoundHalf(2.5, 0));
            Assert.Equal(0.13, Util.RoundHalf(0.125, 2));
            Assert.Equal(1.01, Util.RoundHalf(1.005, 2));
        }
    }
}
