using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

namespace App.Tabular
{
    /// <summary>
    /// Rows are addressed from 1 in every public method, while the rows array is indexed from 0.
    /// Row number 0 means "no row".
    /// </summary>
    public class Table
    {
        //defines variables
        private ulong rowCount;
        private TextLines[] rows;
        /// <summary>
        /// Maps key-column text to a 1-based row number. It can go stale, so FindRow checks each
        /// hit against the row before trusting it.
        /// </summary>
        private Dictionary<string, ulong> keyIndex;

        private ulong keyColumn;

        /// <summary>
        /// Set whenever key-column content or row positions change. The rebuild waits until the
        /// next lookup.
        /// </summary>
        private bool keyIndexDirty;

        //initializes a default database;
        public Table()
        {
            keyIndex = new Dictionary<string, ulong>();
            Reset();
        }

        /***PUBLIC METHODS***/

        //copy a datatable to another one
        public void CopyTo(ref Table target)
        {
            // The target is emptied first. Rows whose copy throws are skipped, so the target can
            // end up with fewer rows than this table.
            target.Reset();
            ulong index = 1ul;

            TextLines copy;

            for (; index <= rowCount; index++)
            {
                try
                {
                    copy = new TextLines();

                    GetRow(index).CopyTo(ref copy);

                    target.AddRow(copy);
                }
                catch
                {
                    continue;
                }
            }
        }
        //returns the declared lenth of the datatable.
        public ulong GetRowCount()
        {
            return rowCount;
        }
        //resets the table to an empty state
        public void Reset()
        {
            rowCount = 0;
            // The rows array is kept, but a count of 0 hides every old row.
            keyColumn = 1;
            keyIndex.Clear();

            keyIndexDirty = false;
        }


        //returns an element from the database
        public TextLines GetRow(ulong row)
        {
            if (row == 0 || row > GetRowCount())
            {
                return null;
            }

            return rows[(row - 1)];
        }

        //removes a specific column from every row
        public void SetColumnCount(ulong column)
        {
            for (ulong index = 0; index < GetRowCount(); index++)
            {
                rows[index].RemoveAt(column);
            }

            if (!keyIndexDirty)
            {
                // Removing the key column, or one before it that shifts it, marks the index stale.
                keyIndexDirty = keyColumn >= column;
            }
        }

        //returns the currents column counting from 1 that is parsed in headers
        public ulong GetKeyColumn()
        {
            return keyColumn;
        }
        //stores the list of headers under a dictionary list to allow instant
        //conversion from headers into id for columns
        private void RebuildKeyIndex()
        {
            // An empty index is always rebuilt, even when it is not marked stale.
            if (!keyIndexDirty && keyIndex.Count >= 1)
            {
                return;
            }

            keyIndex.Clear();

            for (ulong row = 1; row <= GetRowCount(); row++)
            {
                ulong existing;
                // When keys repeat, only the first, lowest-numbered row is indexed.
                if (!keyIndex.TryGetValue(GetRow(row).Get(keyColumn), out existing))
                {
                    keyIndex.Add(GetRow(row).Get(keyColumn), row);
                }
            }

            keyIndexDirty = false;
        }
        //assign another column id for headers.
        public void SetKeyColumn(ulong column)
        {
            // Column 0 is ignored. Choosing the current column again skips the rebuild.
            if (column == 0 || keyColumn == column)
            {
                return;
            }

            keyIndexDirty = true;
            keyColumn = column;
            RebuildKeyIndex();
        }

        //returns the id of an entity in a column, if not found, returns 0
        public ulong FindRow(string key, ulong column)
        {
            // Column 0 is treated as column 1.
            if (column == 0)
            {
                SetKeyColumn(1u);
            }
            else
            {
                SetKeyColumn(column);
            }

            RebuildKeyIndex(); //if cl changed, do a readload
            ulong row;
            try
            {
                // A missing key leaves row at 0. GetRow(0) then returns null, and the catch below
                // returns 0.
                keyIndex.TryGetValue(key, out row);

                // The stored number may point to a row that has since moved, so the cell is
                // compared again.
                if (key == GetRow(row).Get(keyColumn))
                {
                    return row;
                }
            }
            catch //object does not exist
            {
                return 0;
            }

            //lookup failed: force rebuild
            keyIndexDirty = true;
            // A stale hit forces one full rebuild before giving up.
            RebuildKeyIndex();
            try
            {
                keyIndex.TryGetValue(key, out row);

                if (key == GetRow(row).Get(keyColumn))
                {
                    return row;
                }
            }
            catch //object does not exist
            {
                return 0;
            }

            return 0;
        }


        //appends a row to the tail of the list

        public void AddRow(TextLines line)
        {
            if (line == null)
            {
                return;
            }

            TextLines[] grown = new TextLines[rowCount + 1];

            ulong index = 0;

            for (; index < rowCount; index++)
            {
                grown[index] = rows[index];
            }
            grown[rowCount] = line;

            rows = grown;


            try
            {
                // rowCount has not been raised yet, so FindRow only searches the rows that were
                // already there. The catch swallows failures such as a key that is already
                // indexed.
                if (FindRow(line.Get(keyColumn), keyColumn) <= 0)
                {
                    keyIndex.Add(line.Get(keyColumn), rowCount + 1);
                }
            }
            catch { }

            // Raised last so that the lookup above does not see the new row.
            rowCount++;
        }


        //returns a text from a selected cell
        public string GetValue(ulong row, ulong column)
        {
            if (row > 0 && row <= rowCount)
            {
                try
                {
                    return GetRow(row).Get(column);
                }
                catch { }
            }

            return "";
        }
        //assign a text string to a selected cell
        public void SetValue(ulong row, ulong column, string value)
        {
            if (row > 0 && row <= rowCount)
            {
                if (keyColumn == column)
                {
                    keyIndexDirty = true;
                }

                if (GetRow(row) != null)
                {
                    GetRow(row).Set(column, value);
                }
            }
        }
        //add two values together
        public void AddToValue(ulong row, ulong column, double amount)
        {
            if (row > 0 && row <= rowCount)
            {
                row--;
            }
            else { return; }

            try
            {
                // A cell that will not parse as a double is overwritten with the amount alone. For
                // example, "2.5" plus 1 stores "3.5", but "abc" plus 1 stores "1".
                double parse = double.Parse(rows[row].Get(column)) + amount;

                rows[row].Set(column, parse.ToString());
            }
            catch
            {
                rows[row].Set(column, amount.ToString());
            }

            if (keyColumn == column)
            {
                keyIndexDirty = true;
            }
        }

        //interchange two elements in an array
        public void SwapRows(ulong first, ulong second) //two rows, position changed
        {
            if (first == second || first > rowCount || second > rowCount)
            {
                return;
            }

            first--;
            second--;

            TextLines temp;

            temp = rows[first];
            rows[first] = rows[second];
            rows[second] = temp;

            keyIndexDirty = true;
        }

        //puts an element into row X
        public void InsertRow(ulong row, TextLines line)
        {
            if (row == 0 || row > rowCount)
            {
                AddRow(line);
                return;
            }

            // The new line takes the given position, and later rows move down by one. Inserting at
            // 2 into 3 rows turns old rows 2 and 3 into 3 and 4.
            TextLines[] grown = new TextLines[rowCount + 1];

            // Every later row number changes, so the index is rebuilt on the next lookup instead
            // of being patched.
            keyIndexDirty = true;

            ulong index;
            ulong shift = 0;

            // The count is raised before the loop so that the loop fills the extra slot.
            rowCount++;

            for (index = 1; index <= rowCount; index++)
            {
                if (row == index)
                {
                    shift = 1;
                    grown[index - 1] = line;
                }
                else
                {
                    grown[index - 1] = rows[index - shift - 1];
                }
            }

            rows = grown;
        }
        //remove row X
        public void RemoveRow(ulong row)
        {
            if (row == 0 || row > rowCount)
            {
                return;
            }

            // Later rows move up by one. Removing row 2 of 4 turns old rows 3 and 4 into 2 and 3.
            TextLines[] shrunk = new TextLines[rowCount - 1];

            keyIndexDirty = true;

            ulong index = 0;
            ulong shift = 0;

            rowCount--;
            row--;

            for (; index < rowCount; index++)
            {
                if (row == index)
                {
                    shift = 1;
                }

                shrunk[index] = rows[index + shift];
            }

            rows = shrunk;
        }

        //sorts rows by the key column (quicksort)
        //descending == false => ascending
        //descending == true => descending
        private void QuickSort(ulong low, ulong high, bool descending)
        {
            // low and high are 0-based positions, so they get +1 for GetValue and SwapRows. Keys
            // compare as culture-sensitive text, so "10" sorts before "9".
            string pivot = GetValue((low + high) / 2 + 1, keyColumn);

            ulong left = low;
            ulong right = high;

            while (true)
            {
                while (left <= GetRowCount())
                {
                    int comparison = pivot.CompareTo(GetValue(left + 1, keyColumn));
                    // Ascending order stops on a value at or above the pivot. Descending order
                    // stops on a value at or below it.
                    if (!descending && comparison <= 0 || descending && comparison >= 0)
                    {
                        break;
                    }
                    left++;
                }

                while (right <= GetRowCount())
                {
                    int comparison = pivot.CompareTo(GetValue(right + 1, keyColumn));
                    if (!descending && comparison >= 0 || descending && comparison <= 0)
                    {
                        break;
                    }
                    right--;
                }

                if (left < right)
                {
                    SwapRows(left + 1, right + 1);
                    left++;
                    right--;
                }
                else
                {
                    break;
                }
            }

            if (low + 1 < left)
            {
                QuickSort(low, left - 1, descending);
            }

            if (right + 1 < high)
            {
                QuickSort(right + 1, high, descending);
            }
        }
        //public method for sorting rows by the key column
        public void Sort(bool descending = false)
        {
            if (GetRowCount() > 0)
            {
                QuickSort(0, GetRowCount() - 1, descending);
            }
        }


        //returns an array containing the database
        public string[,] ToArray()
        {
            ulong row = 1;
            ulong column;

            ulong totalRows = GetRowCount();
            ulong totalColumns = 0;

            for (; row <= totalRows; row++)
            {
                try
                {
                    // The array width is that of the widest row.
                    if (totalColumns < GetRow(row).GetCount())
                    {
                        totalColumns = GetRow(row).GetCount();
                    }
                }
                catch
                {
                    // A single unreadable row makes the whole export null.
                    return null;
                }
            }

            string[,] result = new string[totalRows, totalColumns];


            row = 1;
            for (; row <= totalRows; row++)
            {
                for (column = 1; column <= totalColumns; column++)
                {
                    result[(row - 1), (column - 1)] = GetValue(row, column);
                }
            }
            return result;
        }



        //copies a datatable to system memory
        public void CopyToClipboard()
        {
            ulong row = 1;
            string text = "";

            for (; row <= GetRowCount(); row++)
            {
                try
                {
                    // Tab-separated with no quoting. Rows that throw are left out.
                    text = text + GetRow(row).Join("\t", "") + "\n";
                }
                catch { }
            }

            // An empty table leaves the clipboard as it was.
            if (text.Length > 0)
            {
                Clipboard.SetText(text);
            }
        }


        //saves a datatable as a CSV document in a file.
        public bool SaveCsv(string path, string separator = ",", string quote = "")
        {
            string content;

            ulong row = 1;

            content = "";

            for (; row <= GetRowCount(); row++)
            {
                try
                {
                    // Rows end with "\n" only. Rows that throw are left out.
                    content = content + GetRow(row).Join(separator, quote) + "\n";
                }
                catch { }
            }

            try
            {
                // Overwrites any existing file and writes UTF-8 without a byte order mark.
                File.WriteAllText(path, content);
            }
            catch
            {
                return false;
            }

            return true;
        }


        //loads a datatable from a CSV file

        public bool LoadCsv(string path, string separator = ",", bool quoted = false) //load table
        {
            string line;
            TextLines entry;
            StreamReader reader = null;

            try
            {
                reader = new StreamReader(path);
                
                // Rows are appended to the current contents, because the table is not reset. Each
                // physical line becomes one row. If reading fails, the rows already added stay, the
                // file is closed and the method returns false.
                while ((line = reader.ReadLine()) != null)
                {
                    entry = new TextLines();
                    entry.Split(line, separator, quoted);
                    AddRow(entry);
                }
            }
            catch
            {
                reader?.Close();
                return false;
            }

            reader.Close();
            reader = null;

            return true;
        }
    }
}
