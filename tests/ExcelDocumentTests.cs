/*
 * Exercises ExcelDocument against workbooks that Books builds: concurrent opens in fresh
 * application domains, saving under a new name after adding a sheet and writing cells of several
 * kinds, selecting a missing sheet, deleting a row on a given sheet index, and text-format writes.
 * Each test makes its files in its own temp folder, so tests share no files. Where results are
 * checked after saving, a second ExcelDocument reads the new file, so the assertions see what
 * reached disk and not in-memory state.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Excel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    public class ExcelDocumentTests
    {
        /// <summary>
        /// Runs inside the child domain. The book list arrives as domain data set before
        /// DoCallBack, and the count goes back the same way, because the callback cannot return a
        /// value across domains. Interlocked keeps the count right when opens finish together.
        /// </summary>
        static void OpenAllAtOnce()
        {
            var books = (string[])AppDomain.CurrentDomain.GetData("books");
            int opened = 0;
            Parallel.ForEach(books, book => { if (new ExcelDocument().Open(book)) Interlocked.Increment(ref opened); });
            AppDomain.CurrentDomain.SetData("opened", opened);
        }

        [Fact]
        public void BooksOpenedAtOnceAllOpen()
        {
            string dir = Books.Dir();
            // Eight one-cell .xlsx books, so eight opens compete at once.
            string[] books = Enumerable.Range(0, 8).Select(n => Books.Make(Path.Combine(dir, n + ".xlsx"), new[] { new[] { "a" } })).ToArray();
            // NPOI races only on its first opens, so each try runs in a new application domain.
            for (int run = 0; run < 3; run++)
            {
                // Reusing the current setup lets the child domain load the test and library
                // assemblies.
                AppDomain domain = AppDomain.CreateDomain("run" + run, null, AppDomain.CurrentDomain.SetupInformation);
                domain.SetData("books", books);
                domain.DoCallBack(OpenAllAtOnce);
                // Every book must open; a single failed open leaves the count short.
                Assert.Equal(books.Length, (int)domain.GetData("opened"));
                // Unloading throws away the domain's static state before the next try starts.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void SaveUnderNewNameWithAddedSheetAndCellsOfEachKind()
        {
            string dir = Books.Dir();
            // Row 0 holds a padded text and an empty string. Row 1 is deleted below, so "z" moves
            // up to row 1.
            string first = Books.Make(Path.Combine(dir, "a.xlsx"), new[] { new[] { " x ", "" }, new[] { "gone" }, new[] { "z" } });
            // This snapshot proves that saving under another name leaves the source file
            // unchanged.
            byte[] before = File.ReadAllBytes(first);
            var ex = new ExcelDocument();
            Assert.True(ex.Open(first));
            Assert.True(ex.AddSheet("Added"));
            Assert.Equal(2, ex.GetSheetCount());
            // The added sheet follows the existing one, at index 1.
            Assert.Equal(1, ex.FindSheetIndex("Added"));
            Assert.True(ex.SelectSheet("Added"));
            ex.SetCell(0, 0, "text");
            // Passed as text, yet the read-back below expects a numeric cell.
            ex.SetCell(0, 1, "12");
            ex.SetCell(1, 0, 2.5);
            ex.SetCell(1, 1, new DateTime(2026, 12, 13));
            ex.SetCellFormula2(1, 2, "A2*2");
            Assert.True(ex.SelectSheet(0));
            // The arguments are sheet index then row, so this removes "gone" from sheet 0.
            ex.DeleteRow(0, 1);
            // After this, the empty-string cell at (0,1) is expected to read back as null.
            ex.RemoveEmptyCells();
            string second = Path.Combine(dir, "b.xlsx");
            Assert.True(ex.Save(second));
            Assert.True(ex.Close());
            Assert.Equal(before, File.ReadAllBytes(first));

            var again = new ExcelDocument();
            Assert.True(again.Open(second));
            Assert.Equal("Added", again.GetSheetName(1));
            Assert.Equal(2, again.GetRowCount());
            // The padded value is kept as written.
            Assert.Equal(" x ", again.GetCellText(0, 0));
            Assert.Null(again.GetCell2(0, 1));
            Assert.Equal("z", again.GetCellText(1, 0));
            Assert.True(again.SelectSheet(1));
            Assert.Equal("text", again.GetCellText(0, 0));
            Assert.Equal(CellType.Numeric, again.GetCell2(0, 1).CellType);
            Assert.Equal("2.5", again.GetCellText(1, 0));
            Assert.Equal(new DateTime(2026, 12, 13), again.GetCell2(1, 1).DateCellValue);
            // The formula reads back exactly as it was passed.
            Assert.Equal("A2*2", again.GetCellFormula(1, 2));
            again.Close();
        }

        [Fact]
        public void MissingSheetNameKeepsTheSheetAndDeleteRowActsOnTheGivenSheet()
        {
            var ex = new ExcelDocument();
            ex.Open(Books.Make(Path.Combine(Books.Dir(), "a.xlsx"), new[] { new[] { "a0" } }, new[] { new[] { "b0" }, new[] { "b1" } }));
            // A failed select leaves sheet 0 current, as the next read shows.
            Assert.False(ex.SelectSheet("Missing"));
            Assert.Equal("a0", ex.GetCellText(0, 0));
            // Removes row 0 of sheet 1. The next read returns "b1", so reads then come from sheet
            // 1.
            ex.DeleteRow(1, 0);
            Assert.Equal("b1", ex.GetCellText(0, 0));
            Assert.True(ex.SelectSheet(0));
            Assert.Equal("a0", ex.GetCellText(0, 0));
        }

        [Fact]
        public void SetCellAsTextKeepsLeadingZeroOnNewCell()
        {
            var ex = new ExcelDocument();
            ex.Open(Books.Make(Path.Combine(Books.Dir(), "a.xls"), new[] { new[] { "a" } }));
            // The final true asks for a text write, so "007" is expected to keep its leading zeros
            // in an .xls book.
            ex.SetCell(0, 1, "007", true);
            // Row 3 does not exist yet, so this also covers creating the row.
            ex.SetCell(3, 0, "008", true);
            Assert.Equal("007", ex.GetCell2(0, 1).StringCellValue);
            Assert.Equal("008", ex.GetCell2(3, 0).StringCellValue);
        }
    }
}
