using System;
using System.Linq;

using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.HSSF.Util;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using App.Tabular;
using Helpers;

namespace Excel
{
    /// <summary>
    /// Wraps one NPOI workbook and a current sheet. The cell and row methods act on the sheet
    /// picked by SelectSheet, which is the first sheet right after Open.
    /// </summary>
    public class ExcelDocument
    {
        // book
        private IWorkbook wb;

        // 作業対象シート
        ISheet sheet;

        // book名
        string BookName;

        //シート名一覧
        private TextLines sheetArr = new TextLines();

        // WorkbookFactory.Create changes static state of NPOI and is not safe on two threads at once
        private static readonly object createLock = new object();


        /// <summary>
        /// エクセルファイルを開く
        /// </summary>
        /// <param name="str">指定した名前のファイル</param>
        /// <returns>true:成功　false:失敗</returns>
        public Boolean Open(string str)
        {
            BookName = str;
            FileStream xlsFile = null;
            try
            {
                // Opened with ReadWrite access, so a read-only or locked file fails here and Open
                // returns false. The stream is closed once the workbook is created, or when it is
                // not a workbook, which lets Save or Close rewrite the same path.
                xlsFile = new FileStream(BookName, FileMode.Open, FileAccess.ReadWrite);
                lock (createLock)
                {
                    wb = WorkbookFactory.Create(xlsFile, ImportOption.All);
                }
                xlsFile.Close();
            }
            catch
            {
                xlsFile?.Close();
                return false;
            }

            LoadSheetNames();
            sheet = wb.GetSheetAt(0);

            return true;
        }
        
        /// <summary>
        /// ブックのシートの個数を返す
        /// </summary>
        /// <returns>ブック内のシート数</returns>
        public int GetSheetCount()
        {
            return wb.NumberOfSheets;
        }

        /// <summary>
        /// ブックのシート名のリストを作る
        /// </summary>
        public void LoadSheetNames()
        {
            sheetArr.Clear();
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                sheetArr.Add(wb.GetSheetName(i));
            }
        }

        /// <summary>
        /// ブックを更新する
        /// </summary>
        /// <param name="str">ブック名を変更する場合は指定</param>
        /// <returns>更新の成否（true：成功）</returns>
        public Boolean Save(string str = "")
        {
            if (str != "")
            {
                BookName = str;
            }
            try
            {
                // FileMode.Create replaces any existing file of that name.
                FileStream xlsFile = new FileStream(BookName, FileMode.Create, FileAccess.Write);

                // 出力ファイルの作成
                wb.Write(xlsFile);

                // ファイルを閉じる
                xlsFile.Close();
            }
            catch
            {
                // 終了
                return false;
            }
            return true;
        }

        /// <summary>
        /// ブックを閉じる
        /// </summary>
        /// <param name="q">保存するかどうかの選択(false:保存しない true:上書き保存)</param>
        /// <param name="str">Excelファイル名を指定する</param>
        /// <returns>true:成功　false:失敗</returns>
        public Boolean Close(Boolean q = false ,string str = "")
        {
            // A non-empty str saves under that name and also becomes the new BookName.
            if (str != "")
            {
                BookName = str;
            }
            try
            {
                if (q)
                {
                    // Writes while the workbook is still open, before wb.Close releases it.
                    FileStream xlsFile = new FileStream(BookName, FileMode.Create, FileAccess.Write);

                    // 出力ファイルの作成
                    wb.Write(xlsFile);

                    // ファイルを閉じる
                    xlsFile.Close();
                }
                
                //エクセルファイルを閉じる．
                wb.Close();

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 新規にシートを追加する
        /// </summary>
        /// <param name="str">シート名</param>
        /// <returns>追加時のステータス（true:正常終了 false：異常終了）</returns>
        public Boolean AddSheet(string str)
        {
            try
            {
                wb.CreateSheet(str);
            }
            catch
            {
                return false;
            }
            LoadSheetNames();
            return true;
        }

        /// <summary>
        /// シート名から、Excelの作業対象シートを指定する
        /// </summary>
        /// <param name="str">作業対象シート名</param>
        /// <returns>対象シートへの指定ステータス（true：正常終了　false:異常終了）</returns>
        public Boolean SelectSheet(string str)
        {
            try
            {
                // A missing name gives -1, which GetSheetAt rejects, so the current sheet stays.
                sheet = wb.GetSheetAt(wb.GetSheetIndex(str));
            }
            catch
            {
                return false;

            }
            return true;

        }

        /// <summary>
        /// シート名からシートの格納番号を返す
        /// </summary>
        /// <param name="str">指定SHEET名</param>
        /// <returns>指定シートの格納番号（無い場合は-1）</returns>
        public int FindSheetIndex(string str)
        {
            // sheetArr is 1-based and IndexOf returns 0 for a missing name, so subtracting 1 gives
            // a 0-based index or -1. The names are as of the last LoadSheetNames.
            return ((int)sheetArr.IndexOf(str) - 1);
        }

        /// <summary>
        /// 格納番号からシート名を返す
        /// </summary>
        /// <param name="i">シートの格納番号</param>
        /// <returns>シート名</returns>
        public string GetSheetName(int i)
        {
            if (i < 0 || i >= GetSheetCount())
            {
                return "";
            }
            else
            {
                return wb.GetSheetAt(i).SheetName;
            }
        }


        /// <summary>
        /// 作業対象シートを指定する
        /// </summary>
        /// <param name="i">作業対象シート位置</param>
        /// <returns>実行結果（true:正常　false：エラー）</returns>
        public Boolean SelectSheet(int i)
        {
            try
            {
                sheet = wb.GetSheetAt(i);
            }
            catch
            {
                return false;

            }
            return true;

        }

        /// <summary>
        /// 作業対象シートの行件数カウント
        /// </summary>
        /// <returns>作業対象シートの最終行件数</returns>
        public int GetRowCount()
        {
            return sheet.LastRowNum + 1; // LastRowNumは0始まりの最終行番号
        }

        /// <summary>
        /// 作業対象シートの列件数カウント
        /// </summary>
        /// <returns>作業対象シートの最終列件数</returns>
        public int GetColumnCount()
        {
            int r;

            int len = 0;
            // Rows can differ in length, so the widest row sets the column count. Missing rows are
            // skipped, and a row with no cells cannot raise len.
            for (r = 0; r < GetRowCount(); r++)            // 各行の最大値を求める
            {
                if (sheet.GetRow(r) != null && len < sheet.GetRow(r).LastCellNum)
                    len = sheet.GetRow(r).LastCellNum;  // LastCellNumは最終セルの列番号+1
            }
            return len;
        }

        /// <summary>
        /// 作業対象シートで指定したセルからデータを取得する
        /// </summary>
        /// <param name="i">対象行</param>
        /// <param name="j">対象列</param>
        /// <returns>取得した値</returns>
        public string GetCellText(int i, int j)
        {
            ICell cell;
            cell = GetCell2(i, j);
            if (cell == null)
            {
                return null;
            }
            if (cell.CellType == CellType.Numeric)
            {
                // Formatted with double.ToString under the current culture, so a date cell reads
                // as its serial number, not as a date.
                return cell.NumericCellValue.ToString();
            }
            else if (cell.CellType == CellType.Boolean)
            {
                if (cell.BooleanCellValue == true)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else if (cell.CellType == CellType.Formula)
            {
                // Gives the formula text, not its result. Writing that text back through SetCell
                // turns the cell into a plain string.
                return cell.CellFormula;
            }
            else if (cell.CellType == CellType.String)
            {
                return cell.StringCellValue;
            }
            // Blank and error cells read as empty text.
            return "";
        }

        /// <summary>
        /// 指定箇所のセルを取得する
        /// </summary>
        /// <param name="i">対象行</param>
        /// <param name="j">対象列</param>
        /// <returns>指定箇所のセル（存在しない場合はnull）</returns>
        public ICell GetCell2(int i, int j)
        {
            try
            {
                // A missing row throws here and is reported as null, the same as a missing cell.
                return sheet.GetRow(i).GetCell(j);
            }
            catch
            {

                return null;
            }
        }


        // 現在未使用の処理
        /// <summary>
        /// 作業対象シートの指定のセルの数式を取得する
        /// </summary>
        /// <param name="i">対象行</param>
        /// <param name="j">対象列</param>
        /// <returns>数式（取得できない場合は空白）</returns>
        public string GetCellFormula(int i, int j)
        {
            try
            {
                return sheet.GetRow(i).GetCell(j).CellFormula;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 作業対象シートの指定行を削除し、以降の行を上に詰める
        /// </summary>
        /// <param name="n">作業対象シート位置</param>
        /// <param name="i">対象行</param>
        public void DeleteRow(int n, int i)
        {
            // Sheet n becomes the current sheet, as SelectSheet(n) would make it.
            sheet = wb.GetSheetAt(n);
            IRow row = sheet.GetRow(i);
            if (row != null)
                sheet.RemoveRow(row);
            // Moves every row below i up by one to close the gap. Callers deleting several rows
            // must go from the bottom up so that the earlier indexes stay valid.
            int last = GetRowCount() - 1;
            if (i < last)
            {
                sheet.ShiftRows(i + 1, last, -1);
                // An .xls sheet keeps the last row as an empty row after the shift, so it is removed.
                if (sheet.GetRow(last) != null)
                    sheet.RemoveRow(sheet.GetRow(last));
            }
        }

        /// <summary>
        /// 作業対象シートで空白セルとなっているセルがある場合はそのセルを掃く
        /// </summary>
        public void RemoveEmptyCells()
        {
            for (int i = 0; i < GetRowCount(); i++)
            {
                for (int j = 0; j < GetColumnCount(); j++)
                {
                    ICell cell;
                    string sdata = GetCellText(i, j);
                    cell = GetCell2(i, j);

                    //セルが存在し、値が空白であること
                    if ((cell != null) && (sdata == ""))
                    {
                        // Removes cells that exist but read as empty text, which includes blank
                        // and error cells.
                        sheet.GetRow(i).RemoveCell(cell);
                    }
                }
            }
        }

        /// <summary>
        /// 作業対象シートの指定したセルに指定した値で上書きする
        /// </summary>
        /// <param name="i">対象行</param>
        /// <param name="j">対象列</param>
        /// <param name="str">上書きしたいデータ</param>
        /// <param name="asText">true:文字列として書き込む</param>
        public void SetCell(int i, int j, string str, Boolean asText = false)
        {
            try
            {
                ICell cell = sheet.GetRow(i).GetCell(j);
                // asText forces a string cell, so "007" is kept as text instead of becoming 7.
                if (Util.IsNumber(str) && asText == false)
                {
                    cell.SetCellValue(Util.ToDouble(str));
                }
                else if (Util.IsDate(str) && asText == false)
                {
                    cell.SetCellValue(Util.ToDate(str));
                }
                else
                {
                    cell.SetCellValue(str);
                }
            }
            catch
            {
                // 行またはセルが無い場合は作成する
                ICell cell = (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j);
                if (Util.IsNumber(str) && asText == false)
                {
                    cell.SetCellValue(Util.ToDouble(str));
                }
                else if (Util.IsDate(str) && asText == false)
                {
                    cell.SetCellValue(Util.ToDate(str));
                }
                else
                {
                    cell.SetCellValue(str);
                }
            }
        }

        // 現在未使用の処理
        /// <summary>
        /// 作業対象シートの指定したセルに指定した値で上書きする
        /// </summary>
        /// <param name="i">対象行</param>
        /// <param name="j">対象列</param>
        /// <param name="d">上書きしたいデータ</param>
        public void SetCell(int i, int j, double d)
        {
            try
            {
                ICell cell = sheet.GetRow(i).GetCell(j);
                cell.SetCellValue(d);
            }
            catch
            {
                // 行またはセルが無い場合は作成する
                ICell cell = (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j);
                cell.SetCellValue(d);
            }
        }

        // 現在未使用の処理
        public void SetCell(int i, int j, DateTime d)
        {
            try
            {
                ICell cell = sheet.GetRow(i).GetCell(j);
                cell.SetCellValue(d);
            }
            catch
            {
                // 行またはセルが無い場合は作成する
                ICell cell = (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j);
                cell.SetCellValue(d);
            }
        }

        // 現在未使用の処理
        /// <summary>
        /// 指定したセルに数式を設定する
        /// </summary>
        /// <param name="i">作業対象行</param>
        /// <param name="j">作業対象列</param>
        /// <param name="str">内容</param>
        public void SetCellFormula2(int i, int j,string str)
        {
            try
            {
                ICell cell = sheet.GetRow(i).GetCell(j);
                cell.SetCellFormula(str);
            }
            catch
            {
                // 行またはセルが無い場合は作成する
                ICell cell = (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j);
                cell.SetCellFormula(str);
            }
        }

    }
}
