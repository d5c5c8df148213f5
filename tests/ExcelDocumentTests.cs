using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Excel;
using Xunit;

namespace Tests
{
    public class ExcelDocumentTests
    {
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
            string[] books = Enumerable.Range(0, 8).Select(n => Books.Make(Path.Combine(dir, n + ".xlsx"), new[] { new[] { "a" } })).ToArray();
            // NPOI races only on its first opens, so each try runs in a new application domain.
            for (int run = 0; run < 3; run++)
            {
                AppDomain domain = AppDomain.CreateDomain("run" + run, null, AppDomain.CurrentDomain.SetupInformation);
                domain.SetData("books", books);
                domain.DoCallBack(OpenAllAtOnce);
                Assert.Equal(books.Length, (int)domain.GetData("opened"));
                AppDomain.Unload(domain);
            }
        }
    }
}
