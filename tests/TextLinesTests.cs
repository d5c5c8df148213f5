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
            lines.Insert(2, "x");
            lines.RemoveAt(4);
            lines.Set(1, "2.5");
            lines.AddToValue(1, 1);
            lines.Swap(2, 3);
            Assert.Equal("3.5,b,x", lines.Join(","));
            Assert.Equal(3ul, lines.IndexOf("x"));
            Assert.Equal(0ul, lines.IndexOf("c"));
            Assert.Equal("", lines.Get(4));

            var copy = new TextLines();
            lines.CopyTo(ref copy);
            lines.Set(1, "changed");
            Assert.Equal("'3.5'|'b'|'x'", copy.Join("|", "'"));
        }

        [Fact]
        public void SplitWithTrimStripsEveryItem()
        {
            var lines = new TextLines();
            lines.Split("'a','b','c'", ",", true);
            Assert.Equal("a|b|c", lines.Join("|"));
        }
    }
}
