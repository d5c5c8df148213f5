/*
 * Lets the user drop Excel files onto a list and, when Trim is pressed, rewrites each book in
 * place. filepath and the list box stay aligned, with path p shown as list item p - 1. A pool task
 * runs one Parallel.For iteration per book, and subBookExe opens that book, trims and rewrites
 * each existing cell of every sheet, deletes blank rows when the checkbox is ticked, saves over
 * the file and posts progress text to the list. Books that fail are gathered and shown in one
 * closing message.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using App.Tabular;
using Excel;
using Helpers;

namespace Ui
{
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private ListBox lbList;
        private Button btnClose;

        private Button btnTrim;

        /// <summary>
        /// Holds the 1-based paths that worker threads read while the trim runs; only the drop
        /// handler writes to it.
        /// </summary>
        private TextLines filepath = new TextLines();
        private CheckBox cbDeleteRow;

        public MainForm()
        {
            InitializeComponent();
            // Drag and Dropを有効にする
            lbList.AllowDrop = true;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void lbList_DragDrop(object sender, DragEventArgs e)
        {
            // クリアしておく
            lbList.Items.Clear();
            filepath.Clear();

            // ドロップデータを取得
            System.String[] strArrayPath = (System.String[])e.Data.GetData(DataFormats.FileDrop, false);

            // 指定できる拡張子はxls,xlsx,xlsmのみ
            for (int i = 0; i < strArrayPath.Length; i++)
            {
                // Lower-cased first, as Windows does not tell "Book.XLSX" from "Book.xlsx".
                System.String extension = Path.GetExtension(strArrayPath[i]).ToLower();

                // Only these three extensions are kept, so other dropped files do not appear
                // anywhere.
                if (extension == ".xls" || extension == ".xlsx" || extension == ".xlsm")
                {
                    filepath.Add(strArrayPath[i]);
                    lbList.Items.Add(strArrayPath[i]);
                }
            }
        }

        private void lbList_DragEnter(object sender, DragEventArgs e)
        {
            // カーソルの種類をドロップ可能な形にする
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Copy is the only effect offered, and only for a file drop, so other data cannot
                // be dropped.
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 対象ブックの各セルの値をトリムして書き戻し、空白行削除が指定されていれば空白行を削除して上書き保存する
        /// </summary>
        /// <param name="str">ブック名</param>
        /// <param name="i">ブック番号</param>
        /// <returns>ブック番号（開けなかった場合は-1）</returns>
        private int subBookExe(string str,int i)
        {
            //　変数宣言
            ExcelDocument ex = new ExcelDocument();
            TextLines blankRows = new TextLines();
            string sdata;
            int sheetNo, rowcnt = 0, colcnt=0;
            int row, col;
            double dValue, iValue;

            // ブックを開く
            if (!ex.Open(str))
            {
                ex = null;
                // Returning -1 tells btnTrim_Click that the book could not be opened, so the book
                // is listed as failed.
                return -1;
            }

            // 作業中を表示する
            lock (lbList)
            {
                // subBookExe runs on a pool thread, so the list is changed through BeginInvoke on
                // the UI thread. i is 1-based, hence Items[i - 1].
                lbList.BeginInvoke(new Action(delegate
                {
                    lbList.Items[i - 1] = "作業中:" + filepath.Get((ulong)i);
                    Util.DoEvents();
                }));
            }

            // シートごとに処理する。
            for (sheetNo = 0; sheetNo < ex.GetSheetCount(); sheetNo++)
            {
                ex.SelectSheet(sheetNo);
                // colcnt is the column count of the widest row.
                rowcnt = ex.GetRowCount();
                colcnt = ex.GetColumnCount();
                blankRows.Clear();
                for (row = 0; row < rowcnt; row++)
                {
                    sdata = "";
                    for (col = 0; col < colcnt; col++)
                    {
                        // A missing row or cell gives null and is skipped, adding nothing to the
                        // row's text.
                        if (ex.GetCell2(row, col) != null)
                        {
                            // GetCellText gives a formula cell's formula and a Boolean cell's
                            // "true" or "false", so these are written back as text, which the
                            // confirmation message warns of. A numeric cell reads back as its
                            // plain number, for example 7 as "7".
                            if (Util.IsNumber(ex.GetCellText(row, col).Trim()))
                            {
                                dValue = Util.ToDouble(ex.GetCellText(row, col).Trim());
                                // Convert.ToInt64 rejects "0.5", so iValue is 0 there, and only
                                // whole numbers make dValue equal iValue.
                                iValue = Util.ToLong(ex.GetCellText(row, col).Trim());

                                // A whole number written with a leading zero, such as "007" or a
                                // phone number "09012345678", is written back as text so that the
                                // zero survives. "7", "0.5" and a lone "0" are stored as numbers.
                                if ((dValue != 0) && (dValue == iValue) && (ex.GetCellText(row, col).Trim().Substring(0, 1) == "0"))
                                {
                                    ex.SetCell(row, col, ex.GetCellText(row, col).Trim(), true);
                                }
                                else
                                {
                                    // The value is not forced to text, so SetCell stores the
                                    // trimmed number as a numeric cell.
                                    ex.SetCell(row, col, ex.GetCellText(row, col).Trim());
                                }
                            }
                            else
                            {
                                // Other text stays text, so "1-2" is not turned into a date.
                                ex.SetCell(row, col, ex.GetCellText(row, col).Trim(), true);
                            }
                            // The cell is read after the write, so a cell that held only spaces
                            // now reads "" and leaves the row blank.
                            sdata = sdata + ex.GetCellText(row, col);
                        }
                    }
                    // A row counts as blank when every existing cell within colcnt reads "", and a
                    // row with no cells at all also counts.
                    if ((sdata == "") && (cbDeleteRow.Checked))
                    {
                        // 空白行リストを作る
                        blankRows.Add(row.ToString());
                    }
                }

                // 空白行リストの行を削除する．
                for (row = (int)blankRows.GetCount(); row >= 1; row--)
                {
                    // Deletes from the highest index down, because each delete moves all later
                    // rows up by one. blankRows is 1-based, so the loop runs from its count down
                    // to 1.
                    ex.DeleteRow(sheetNo, Util.ToInt(blankRows.Get((ulong)row)));
                }
            }

            // 上書き保存して閉じる
            ex.Close(true);

            // 作業中の表示を戻す
            lock (lbList)
            {
                lbList.BeginInvoke(new Action(delegate
                {
                    lbList.Items[i - 1] = filepath.Get((ulong)i);
                    Util.DoEvents();
                }));
            }

            // 掃除
            ex = null;
            // A non-negative return marks the book as done.
            return i;

        }
        
        private void btnTrim_Click(object sender, EventArgs e)
        {
            int i;

            // 確認
            if (MessageBox.Show("Trimを実行しますか？"
                + "\n弊害としては数式があっても値にしてしまいます。"
                + "\nよろしいでしょうか？", "確認", MessageBoxButtons.YesNo
            , MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes) return;
            // ブック件数分のループ（並列分散）
            i = (int)filepath.GetCount() + 1;
            // Runs off the UI thread so the form stays responsive. Parallel.For waits for every
            // workbook, so the message box appears after all of them, and it names each one that
            // could not be opened or failed while it was worked on.
            System.Threading.Tasks.Task.Run(() =>
            {
                TextLines failed = new TextLines();
                // i is the count + 1 and the upper bound is exclusive, so the loop covers every
                // position from 1 to the count.
                Parallel.For(1, i, it =>
                {
                    int ret = -1;
                    // An exception leaves ret at -1, so after its list text is restored the book
                    // is still listed as failed.
                    try
                    {
                        ret = subBookExe(filepath.Get((ulong)it), it);
                    }
                    catch
                    {
                        // 作業中の表示を戻す
                        lbList.BeginInvoke(new Action(delegate { lbList.Items[it - 1] = filepath.Get((ulong)it); }));
                    }
                    if (ret < 0)
                    {
                        // Iterations run at the same time and TextLines.Add is not synchronized,
                        // hence the lock.
                        lock (failed) failed.Add(filepath.Get((ulong)it));
                    }
                });
                if (failed.GetCount() == 0)
                {
                    MessageBox.Show("正常に終了しました。", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("処理できなかったブックがあります。\n" + failed.Join("\n"), "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; lbList gets its DragDrop and DragEnter handlers here, and the
        /// checkbox starts ticked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lbList = new System.Windows.Forms.ListBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnTrim = new System.Windows.Forms.Button();
            this.cbDeleteRow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lbList
            // 
            this.lbList.FormattingEnabled = true;
            this.lbList.ItemHeight = 16;
            this.lbList.Location = new System.Drawing.Point(12, 12);
            this.lbList.Name = "lbList";
            this.lbList.Size = new System.Drawing.Size(408, 148);
            this.lbList.TabIndex = 0;
            this.lbList.TabStop = false;
            this.lbList.DragDrop += new System.Windows.Forms.DragEventHandler(this.lbList_DragDrop);
            this.lbList.DragEnter += new System.Windows.Forms.DragEventHandler(this.lbList_DragEnter);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(345, 166);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "終了";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnTrim
            // 
            this.btnTrim.Location = new System.Drawing.Point(264, 166);
            this.btnTrim.Name = "btnTrim";
            this.btnTrim.Size = new System.Drawing.Size(75, 23);
            this.btnTrim.TabIndex = 2;
            this.btnTrim.Text = "Trim";
            this.btnTrim.UseVisualStyleBackColor = true;
            this.btnTrim.Click += new System.EventHandler(this.btnTrim_Click);
            // 
            // cbDeleteRow
            // 
            this.cbDeleteRow.AutoSize = true;
            this.cbDeleteRow.Checked = true;
            this.cbDeleteRow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDeleteRow.Location = new System.Drawing.Point(12, 169);
            this.cbDeleteRow.Name = "cbDeleteRow";
            this.cbDeleteRow.Size = new System.Drawing.Size(107, 20);
            this.cbDeleteRow.TabIndex = 1;
            this.cbDeleteRow.Text = "空白行削除";
            this.cbDeleteRow.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(437, 199);
            this.Controls.Add(this.cbDeleteRow);
            this.Controls.Add(this.btnTrim);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lbList);
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ExcelTrimer Version 1.40";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
