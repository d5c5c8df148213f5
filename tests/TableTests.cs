/*
 * Checks Table, whose rows are TextLines split from comma-separated strings. Row and column
 * numbers are 1-based, and FindRow returns 0 when nothing matches. The tests cover editing and
 * lookup, copying into a separate table, clipboard and CSV output, adding to numeric values, and
 * sorting that must return within a time limit.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Tabular;
using Xunit;

namespace Tests
{
    public class TableTests
    {
        static TextLines Row(string line)
        {
            var row = new TextLines();
            row.Split(line, ",");
            return row;
        }

        static Table Of(params string[] lines)
        {
            var table = new Table();
            foreach (string line in lines) table.AddRow(Row(line));
            return table;
        }

        [Fact]
        public void EditFindExportAndCopy()
        {
            Table table = Of("k1,1", "k2,2", "k3,3");
            // Trace: insert gives k1,new,k2,k3, RemoveRow(4) drops k3, the swap gives k2,new,k1,
            // and SetValue puts x in new's second column.
            table.InsertRow(2, Row("new,9"));
            table.RemoveRow(4);
            table.SwapRows(1, 3);
            table.SetValue(2, 2, "x");
            // FindRow takes the value, then the column. "k3" was removed, so the result is 0.
            Assert.Equal(3ul, table.FindRow("k1", 1));
            Assert.Equal(0ul, table.FindRow("k3", 1));
            Assert.Equal(2ul, table.FindRow("x", 2));
            Assert.Equal(new[,] { { "k2", "2" }, { "new", "x" }, { "k1", "1" } }, table.ToArray());

            var copy = new Table();
            // The copy is expected to be independent: the change to the source below leaves it as
            // it was.
            table.CopyTo(ref copy);
            table.SetValue(1, 1, "changed");
            Assert.Equal("k2", copy.GetValue(1, 1));

            copy.CopyToClipboard();
            // A tab goes between cells and a newline after every row, the last one included.
            Assert.Equal("k2\t2\nnew\tx\nk1\t1\n", Clipboard.GetText());
        }

        [Fact]
        public void FindRowAfterRemovingAColumnBeforeTheKey()
        {
            Table table = Of("1,a,p", "2,b,q");
            Assert.Equal(1ul, table.FindRow("a", 2));
            table.SetColumnCount(1);
            // After SetColumnCount(1), the value that was in column 3 is expected in column 2, and
            // FindRow must look there.
            Assert.Equal(1ul, table.FindRow("p", 2));
        }

        [Fact]
        public void AddToValueAddsOnce()
        {
            Table table = Of("a,2.5", "b,abc");
            table.AddToValue(1, 2, 1);
            table.AddToValue(2, 2, 1);
            // "2.5" plus 1 gives "3.5". "abc" counts as 0, so that cell becomes "1".
            Assert.Equal("3.5", table.GetValue(1, 2));
            Assert.Equal("1", table.GetValue(2, 2));
        }

        [Fact]
        public void CsvSavedQuotedLoadsWithoutQuotes()
        {
            string path = Path.Combine(Books.Dir(), "t.csv");
            Assert.True(Of("a,1", "b,2").SaveCsv(path, ",", "\""));
            // Every field is wrapped in the quote string, and each row ends with "\n".
            Assert.Equal("\"a\",\"1\"\n\"b\",\"2\"\n", File.ReadAllText(path));
            var loaded = new Table();
            // The true flag strips the quotes on load.
            Assert.True(loaded.LoadCsv(path, ",", true));
            Assert.Equal(new[,] { { "a", "1" }, { "b", "2" } }, loaded.ToArray());
        }

        static string Keys(Table table)
        {
            // Concatenates column 1 of rows 1 to the row count.
            return string.Concat(Enumerable.Range(1, (int)table.GetRowCount()).Select(row => table.GetValue((ulong)row, 1)));
        }

        [Fact]
        public void SortByKeyWithRepeatsOneAndNone()
        {
            Table table = Of("c,1", "b,2", "a,3", "c,4");
            TextLinesTests.Returns(() => table.Sort());
            Assert.Equal("abcc", Keys(table));
            // FindRow returns the first of the two "c" rows.
            Assert.Equal(3ul, table.FindRow("c", 1));
            TextLinesTests.Returns(() => table.Sort(true));
            Assert.Equal("ccba", Keys(table));
            Assert.Equal(4ul, table.FindRow("a", 1));
            // ccba becomes ccba, then cabc. FindRow follows the current row order.
            table.SwapRows(1, 2);
            table.SwapRows(2, 4);
            Assert.Equal(1ul, table.FindRow("c", 1));
            Assert.Equal(2ul, table.FindRow("a", 1));

            Table one = Of("x,1"), none = Of();
            // One-row and empty tables must also sort without hanging.
            TextLinesTests.Returns(() => { one.Sort(); none.Sort(true); });
            Assert.Equal("x", Keys(one));
            Assert.Equal(0ul, none.GetRowCount());
        }
    }
}
