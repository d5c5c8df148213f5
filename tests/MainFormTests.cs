/*
 * Drives MainForm through its real controls, and through reflection where a handler is private.
 * The tests drop files on the list, run the per-book trim directly in parallel, and answer message
 * boxes by clicking their buttons from a WinForms timer while the modal box runs its own loop.
 * Each test builds workbooks from the shared Sheet rows and then reads them back with NPOI to
 * check trimming and blank-row removal. Buttons, the checkbox and captions are found by their
 * exact displayed text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ui;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        static object Call(MainForm form, string name, params object[] args)
        {
            // An unknown name gives null and the call throws, so a renamed handler fails the test.
            return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        static ListBox List(MainForm form) { return form.Controls.OfType<ListBox>().Single(); }

        static Button Button(MainForm form, string text) { return form.Controls.OfType<Button>().Single(b => b.Text == text); }

        static void Drop(MainForm form, params string[] paths)
        {
            var data = new DataObject(DataFormats.FileDrop, paths);
            // The list box is passed as sender, with a file-drop payload holding the given paths.
            Call(form, "lbList_DragDrop", List(form), new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        /// <summary>
        /// Rows for the trim tests: padded texts, digit strings with leading zeros, rows of spaces
        /// only, a missing row (null) and a gap cell (null).
        /// </summary>
        static readonly string[][] Sheet =
        {
            new[] { " a ", " 007 ", " 12 ", " 09012345678 ", " 1-2 " },
            new[] { "  ", " " },
            null,
            new[] { "b  ", null, "x y" },
            new[] { "   " },
        };

        static MainForm NewForm()
        {
            // As Program.Main does before it runs the window.
            Application.EnableVisualStyles();
            var form = new MainForm();
            // Showing the form makes its buttons respond to PerformClick.
            form.Show();
            return form;
        }

        [Fact]
        public void StartShowsListCheckboxAndButtons()
        {
            using (var form = NewForm())
            {
                Assert.NotNull(form.Icon);
                Assert.True(List(form).AllowDrop);
                var deleteRow = form.Controls.OfType<CheckBox>().Single();
                Assert.Equal("空白行削除", deleteRow.Text);
                Assert.True(deleteRow.Checked);
                Assert.NotNull(Button(form, "Trim"));
                Assert.NotNull(Button(form, "終了"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DropThenTrimEachBookInParallel(bool deleteBlankRows)
        {
            string dir = Books.Dir();
            // Mixed extensions, one of them upper-case, each book with a second sheet holding " c
            // ".
            string[] books = new[] { ".xls", ".xlsx", ".XLSX", ".xlsx" }
                .Select((ext, n) => Books.Make(Path.Combine(dir, "b" + n + ext), Sheet, new[] { new[] { " c " } })).ToArray();
            using (var form = NewForm())
            {
                form.Controls.OfType<CheckBox>().Single().Checked = deleteBlankRows;
                // The .txt path does not exist. The list is expected to hold only the four books,
                // in drop order.
                Drop(form, books.Concat(new[] { Path.Combine(dir, "note.txt") }).ToArray());
                Assert.Equal(books, List(form).Items.Cast<string>());

                // As btnTrim_Click does after Yes.
                var done = new int[books.Length];
                // Numbers run from 1, and each call is expected to return the number it was given.
                // Every call writes its own slot, so no lock is needed.
                Parallel.For(1, books.Length + 1, i => done[i - 1] = (int)Call(form, "subBookExe", books[i - 1], i));
                Assert.Equal(new[] { 1, 2, 3, 4 }, done);
            }
            // With deletion, the rows of spaces and the missing row go and later rows close up.
            // Without it they stay, read back as "|", null and "". "12" becomes a number (#12)
            // while "007" and "09012345678" stay text. Books.Read joins only existing cells, so
            // the gap cell adds no separator.
            string[] expected = deleteBlankRows
                ? new[] { "a|007|#12|09012345678|1-2", "b|x y" }
                : new[] { "a|007|#12|09012345678|1-2", "|", null, "b|x y", "" };
            foreach (string book in books)
            {
                Assert.Equal(expected, Books.Read(book, 0));
                Assert.Equal(new[] { "c" }, Books.Read(book, 1));
            }
        }

        [Fact]
        public void NoAtConfirmationLeavesBooksAsTheyWere()
        {
            string dir = Books.Dir();
            string book = Books.Make(Path.Combine(dir, "b.xlsx"), Sheet);
            byte[] before = File.ReadAllBytes(book);
            using (var form = NewForm())
            {
                Drop(form, book);
                // The confirmation box is modal, so the click below blocks. This timer ticks
                // inside the box's message loop, finds the first form other than the main one and
                // presses No.
                var timer = new Timer { Interval = 200 };
                string asked = null;
                timer.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box == null) return;
                    timer.Stop();
                    asked = box.Text;
                    box.Controls.OfType<Button>().Single(b => b.Text == "No").PerformClick();
                };
                timer.Start();
                Button(form, "Trim").PerformClick();
                // Reached only after the box has closed.
                timer.Dispose();
                Assert.Equal("確認", asked);
                // Waits so that a write, had one started, would show in the byte comparison.
                Task.Delay(500).Wait();
            }
            Assert.Equal(before, File.ReadAllBytes(book));
        }

        [Fact]
        public void TrimWarnsOfABookItCouldNotOpenAndDoesTheOthers()
        {
            string dir = Books.Dir();
            string book = Books.Make(Path.Combine(dir, "b.xlsx"), Sheet);
            string bad = Path.Combine(dir, "bad.xlsx");
            // Plain text under an .xlsx name, so opening it fails.
            File.WriteAllText(bad, "not a workbook");
            string caption = null;
            using (var form = NewForm())
            {
                // The bad book comes first, so the trimmed good book shows the run went on past
                // it.
                Drop(form, bad, book);
                var timer = new Timer { Interval = 200 };
                timer.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box == null) return;
                    timer.Stop();
                    box.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick();
                };
                timer.Start();
                Button(form, "Trim").PerformClick();
                timer.Dispose();
                // The closing message is shown from a pool thread once every book is done.
                for (int wait = 0; wait < 600 && caption == null; wait++)
                {
                    // The main thread keeps pumping messages while it polls, for at most 600 × 50
                    // ms, about 30 seconds.
                    Application.DoEvents();
                    Task.Delay(50).Wait();
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box == null) continue;
                    caption = box.Text;
                    // The box belongs to another thread, so Close goes through Invoke.
                    box.Invoke(new Action(box.Close));
                }
            }
            Assert.Equal("警告", caption);
            // The good book is trimmed with blank-row deletion, the checkbox's default.
            Assert.Equal(new[] { "a|007|#12|09012345678|1-2", "b|x y" }, Books.Read(book, 0));
        }

        [Fact]
        public void CloseButtonClosesTheWindow()
        {
            // Not wrapped in using, since clicking the close button is expected to dispose the
            // form.
            var form = NewForm();
            Button(form, "終了").PerformClick();
            Assert.True(form.IsDisposed);
        }
    }
}
