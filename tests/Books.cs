using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Tests
{
    /// <summary>Makes and reads small workbooks with NPOI itself, apart from the code under test.</summary>
    static class Books
    {
        public static string Dir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes one sheet per array; a null row is left out, a null cell is not created.</summary>
        public static string Make(string path, params string[][][] sheets)
        {
            IWorkbook wb = path.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            for (int s = 0; s < sheets.Length; s++)
            {
                ISheet sheet = wb.CreateSheet("S" + s);
                for (int r = 0; r < sheets[s].Length; r++)
                {
                    if (sheets[s][r] == null) continue;
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < sheets[s][r].Length; c++)
                        if (sheets[s][r][c] != null) row.CreateCell(c).SetCellValue(sheets[s][r][c]);
                }
            }
            using (var f = File.Create(path)) wb.Write(f);
            return path;
        }

        /// <summary>Each row of a sheet as text; a number cell is shown as #n, a missing row as null.</summary>
        public static string[] Read(string path, int sheetIndex)
        {
            IWorkbook wb;
            using (var f = File.OpenRead(path)) wb = WorkbookFactory.Create(f);
            ISheet sheet = wb.GetSheetAt(sheetIndex);
            return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r) == null ? null :
                string.Join("|", sheet.GetRow(r).Cells.Select(c => c.CellType == CellType.Numeric ? "#" + c.NumericCellValue : c.StringCellValue))).ToArray();
        }
    }
}
