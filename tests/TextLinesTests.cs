/*
 * Checks TextLines, a 1-based list of strings: editing, lookup, joining with an optional quote,
 * copying, splitting with trimming, and sorting ascending and descending. IndexOf returns 0 when
 * nothing matches. Returns is shared with TableTests to turn a sort that never returns into a
 * failure.
 */
using System;
using System.Threading.Tasks;
using App.Tabular;
using Xunit;

namespace Tests
{
    public class TextLinesTests
    {
        static TextLines Of(params string[] items)
        {
            var lines = new TextLines();
            foreach (string item in items) lines.Add(item);
            return lines;
        }

        [Fact]
        public void EditLookUpJoinAndCopy()
        {
            TextLines lines = Of("a", "b", "c");
            // Trace: a,x,b,c, then removing 4 gives a,x,b. Set and AddToValue make item 1 "3.5",
            // and the swap gives 3.5,b,x.
            lines.Insert(2, "x");
            lines.RemoveAt(4);
            lines.Set(1, "2.5");
            lines.AddToValue(1, 1);
            lines.Swap(2, 3);
            Assert.Equal("3.5,b,x", lines.Join(","));
            Assert.Equal(3ul, lines.IndexOf("x"));
            Assert.Equal(0ul, lines.IndexOf("c"));
            // A read past the end gives an empty string.
            Assert.Equal("", lines.Get(4));

            var copy = new TextLines();
            lines.CopyTo(ref copy);
            lines.Set(1, "changed");
            // The second argument wraps each item.
            Assert.Equal("'3.5'|'b'|'x'", copy.Join("|", "'"));
        }

        [Fact]
        public void SplitWithTrimStripsEveryItem()
        {
            var lines = new TextLines();
            // With trim set, the single quotes around each item are removed.
            lines.Split("'a','b','c'", ",", true);
            Assert.Equal("a|b|c", lines.Join("|"));
            // An empty item stays empty, keeping its place.
            lines.Split("'a',,x", ",", true);
            Assert.Equal("a||x", lines.Join("|"));
        }

        /// <summary>Fails instead of hanging when a sort never returns.</summary>
        public static void Returns(Action sort)
        {
            // Runs on the thread pool, so a hang fails the assertion after 10 seconds; the stuck
            // task is left running.
            Assert.True(Task.Run(sort).Wait(10000), "did not return");
        }

        [Fact]
        public void SortWithRepeatsOneAndNone()
        {
            TextLines lines = Of("c", "b", "a", "c");
            Returns(() => lines.Sort());
            Assert.Equal("a,b,c,c", lines.Join(","));
            // IndexOf returns the first match.
            Assert.Equal(3ul, lines.IndexOf("c"));
            Returns(() => lines.Sort(true));
            Assert.Equal("c,c,b,a", lines.Join(","));
            Assert.Equal(4ul, lines.IndexOf("a"));
            lines.Swap(1, 2);
            lines.Swap(2, 4);
            Assert.Equal(1ul, lines.IndexOf("c"));
            Assert.Equal(2ul, lines.IndexOf("a"));

            // Sorting must also return for one item and for none.
            TextLines one = Of("x"), none = Of();
            Returns(() => { one.Sort(); none.Sort(true); });
            Assert.Equal("x", one.Join(","));
            Assert.Equal(0ul, none.GetCount());
        }
    }
}
