/*
 * Keeps a growable list of strings at 1-based positions, with a dictionary from each value to its
 * first position that IndexOf uses. Add, Insert and RemoveAt build a new array of the exact new
 * size and copy across. Set, Swap, AddToValue, Insert and RemoveAt mark the dictionary stale, so
 * the next IndexOf rebuilds it. Sort, Join, Split and CopyTo work through Get, Add and Swap.
 */
using System;
using System.Collections.Generic;
using Helpers;

namespace App.Tabular
{
    public class TextLines
    {
        /// <summary>
        /// Live element count. Clear resets only this count, so reads are bounded by it rather than
        /// by the array length.
        /// </summary>
        private ulong cnt_num;
        /// <summary>
        /// Position p lives at index p - 1. Add, Insert and RemoveAt replace this array with a new
        /// one instead of growing it.
        /// </summary>
        private string[] num_StringArray;
        /// <summary>
        /// Maps each value to the position of its first occurrence. It is rebuilt on demand when
        /// index_stale is true or the dictionary is empty.
        /// </summary>
        private Dictionary<string, ulong> values2index;
        //辞書が更新されていたらT
        private bool index_stale;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextLines()
        {
            // The dictionary is created first because Clear empties it.
            values2index = new Dictionary<string, ulong>();
            Clear();
        }

        /// <summary>
        /// 配列のサイズを返す
        /// </summary>
        /// <returns>配列のサイズ</returns>
        public ulong GetCount()
        {
            return cnt_num;
        }

        /// <summary>
        /// 配列に値が登録済みかを判定し、登録済みならその値を追加する
        /// </summary>
        /// <param name="str">配列の値</param>
        /// <returns>true:登録済みで追加した false:未登録</returns>
        public Boolean AddUnique(string str)
        {
            // IndexOf gives 0 for an absent value, so that case returns false and adds nothing. A
            // value already present is appended again, and the dictionary keeps its first
            // position.
            if (IndexOf(str) < 1) return false;
            Add(str);
            return true;
        }

        /// <summary>
        /// 配列に値を追加する
        /// </summary>
        /// <param name="str">配列の値</param>
        public void Add(string str)
        {
            // Each call allocates an array one element longer and copies every element into it.
            string[] tmp = new string[cnt_num + 1];

            for (ulong i = 0; i < cnt_num; i++)
            {
                tmp[i] = num_StringArray[i];
            }
            tmp[cnt_num] = str;
            cnt_num += 1;

            num_StringArray = tmp;

            // 添字の辞書に登録する　例外は処理上問題ない
            try
            {
                // The new value is already stored and counted, so cnt_num is its position. A
                // duplicate key or a null value throws, and the catch swallows it, leaving the
                // array updated.
                if (IndexOf(str) <= 0)
                {
                    values2index.Add(str, cnt_num);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 配列から値を取得する
        /// </summary>
        /// <param name="ul">配列番号</param>
        /// <returns>指定した配列の値</returns>
        public string Get(ulong ul)
        {
            // With three elements, positions 1 to 3 are valid; 0, 4 or a null element read as an
            // empty string.
            if (ul <= 0 || ul > cnt_num)
            {
                // 配列の値が有効範囲外ならば、空白を返す
                return "";
            }

            // 配列値がnullならば空白を返す
            if (num_StringArray[ul - 1] == null)
            {
                return "";
            }
            else
            {
                return num_StringArray[ul - 1];
            }
        }

        /// <summary>
        /// 指定した値の再登録を行う
        /// </summary>
        /// <param name="ul">配列番号</param>
        /// <param name="str">配列の値</param>
        public void Set(ulong ul, string str)
        {
            if (ul <= 0 || ul > cnt_num) return;
            // The dictionary may still point here for the old value, so the next IndexOf rebuilds
            // it.
            index_stale = true;
            num_StringArray[ul - 1] = str;
        }

        /// <summary>
        /// 指定した値に数値を加算する
        /// </summary>
        /// <param name="ul">配列番号</param>
        /// <param name="dbl">数値</param>
        public void AddToValue(ulong ul, double dbl)
        {
            if (ul <= 0 || ul > cnt_num)
            {
                return;
            }
            else
            {
                ul -= 1;
            }
            index_stale = true;
            // Text that cannot be read as a number counts as 0: "3" plus 1.5 gives "4.5", and
            // "abc" plus 1.5 gives "1.5".
            double dTmp = Util.ToDouble(num_StringArray[ul]) + dbl;
            num_StringArray[ul] = dTmp.ToString();
        }

        /// <summary>
        /// 指定した配列を入れ替える
        /// </summary>
        /// <param name="ul1">配列番号１</param>
        /// <param name="ul2">配列番号２</param>
        public void Swap(ulong ul1, ulong ul2)
        {
            if (ul1 == ul2 || ul1 > cnt_num || ul2 > cnt_num) return;

            ul1 -= 1;
            ul2 -= 1;
            string str1 = num_StringArray[ul1];
            num_StringArray[ul1] = num_StringArray[ul2];
            num_StringArray[ul2] = str1;

            //辞書も更新
            index_stale = true;
        }

        /// <summary>
        /// 辞書を整理する
        /// </summary>
        public void RebuildIndex()
        {
            // Rebuilds when stale or when the dictionary is empty, so an empty list rebuilds on
            // every call.
            if (index_stale == false && values2index.Count >= 1)
            {
                return;
            }

            values2index.Clear();

            //辞書を作る
            ulong i;
            for (ulong q = 0; q < cnt_num; q++)
            {
                // Only the first occurrence is kept: "a","b","a" maps a to 1 and b to 2.
                if (! values2index.TryGetValue(num_StringArray[q], out i))
                {
                    // ユニーク化するため、同じ値があったら辞書更新しない
                    values2index.Add(num_StringArray[q], q + 1ul);
                }
            }
            index_stale = false;
        }

        /// <summary>
        /// 指定した値の配列番号を取得する
        /// </summary>
        /// <param name="str">文字列値</param>
        /// <returns>配列番号</returns>
        public ulong IndexOf(string str)
        {
            // A dictionary hit is returned only if the array still holds the value at that
            // position. Otherwise it forces a full rebuild and looks again; 0 means not found.
            RebuildIndex();
            ulong q;

            //辞書の中から探して返す
            try
            {
                values2index.TryGetValue(str, out q);
            }
            catch
            {
                return 0;
            }

            if (q == 0)
            {
                return 0;
            }
            else if (str == num_StringArray[q - 1])
            {
                // 再登録時の値の変更に対応する
                return q;
            }


            // ダメならもう一回辞書更新
            index_stale = true;
            RebuildIndex();

            try
            {
                values2index.TryGetValue(str, out q);
            }
            catch
            {
                return 0;
            }

            if (str == num_StringArray[q - 1])
            {
                // 再登録時の値の変更に対応する
                return q;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 指定した配列番号の位置に値を挿入する
        /// </summary>
        /// <param name="ul">配列番号</param>
        /// <param name="str">文字列値</param>
        public void Insert(ulong ul, string str)
        {
            // Position 0 or a position past the count appends. Otherwise the value goes before the
            // element now at that position.
            if (ul == 0 || ul > cnt_num)
            {
                Add(str);
                return;
            }
            ul -= 1;
            string[] tmp = new string[cnt_num + 1];
            index_stale = true;

            ulong q, flg;

            q = 0ul;
            flg = 0ul;
            cnt_num += 1;

            // flg turns 1 after the insertion slot, so later slots read one element back:
            // "a","b","c" with Insert(2, "x") gives "a","x","b","c".
            for (q = 0; q < cnt_num; q++)
            {
                if (ul == q)
                {
                    flg = 1ul;
                    tmp[q] = str;
                }
                else
                {
                    tmp[q] = num_StringArray[q - flg];
                }
            }
            num_StringArray = tmp;
        }

        /// <summary>
        /// すべての値を排除する
        /// </summary>
        public void Clear()
        {
            // Only the count drops; the next Add replaces the old array.
            cnt_num = 0;
            values2index.Clear();
            index_stale = false;
        }

        /// <summary>
        /// 指定した配列の値を排除する
        /// </summary>
        /// <param name="ul">配列番号</param>
        public void RemoveAt(ulong ul)
        {
            if (ul == 0 || ul > cnt_num) return;
            ul -= 1;
            string[] tmp = new string[cnt_num - 1];
            index_stale = true;

            ulong q, flg;

            q = 0ul;
            flg = 0ul;
            cnt_num -= 1;
            // From the removed slot on, flg makes each slot read one element ahead: "a","b","c"
            // with RemoveAt(2) gives "a","c".
            for (q = 0; q < cnt_num; q++)
            {
                if (ul == q)
                {
                    flg = 1ul;
                }
                tmp[q] = num_StringArray[q + flg];
            }
            num_StringArray = tmp;
        }

        //アルファベット順に並べ替える
        private void QuickSort(ulong low, ulong high, bool descending)
        {
            ulong left = low, right = high;
            // The bounds are 0-based and Get is 1-based, hence the + 1. The pivot is the middle
            // value, taken before any swap.
            string pivot = Get((low + high) / 2 + 1);
            while (true)
            {
                // string.CompareTo is culture-sensitive; descending flips where each scan stops.
                while (left <= GetCount() && pivot.CompareTo(Get(left + 1)) > 0 && descending == false || left <= GetCount() && pivot.CompareTo(Get(left + 1)) < 0 && descending == true) 
                { left++; }
                while (right <= GetCount() && pivot.CompareTo(Get(right + 1)) < 0 && descending == false || right <= GetCount() && pivot.CompareTo(Get(right + 1)) > 0 && descending == true) 
                { right--; }
                if (left < right)
                {
                    Swap(left + 1, right + 1);
                    left++;
                    right--;
                }
                else
                {
                    break;
                }
            }
            // Recurses only into a part that has two or more elements.
            if (low + 1 < left) QuickSort(low, left - 1, descending);
            if (right + 1 < high) QuickSort(right + 1, high, descending);
        }

        /// <summary>
        /// 配列をソートする
        /// </summary>
        /// <param name="descending">true:降順 false:昇順(デフォルト)</param>
        public void Sort(Boolean descending = false)
        {
            // QuickSort takes 0-based bounds and adds 1 when it calls Get and Swap.
            if (GetCount() > 0) QuickSort(0, GetCount() - 1, descending);
        }

        /// <summary>
        /// 配列を文字列として返す
        /// </summary>
        /// <param name="sep">区切り文字（デフォルトは【タブ】）</param>
        /// <param name="str">配列要素の前後に付ける文字（デフォルトは【】）</param>
        /// <returns>文字列</returns>
        public string Join(string sep = "\t", string str = "")
        {
            string s;
            ulong i = 0;
            s = "";

            // sep goes between elements and str goes around each one: "a","b" with "," and "'"
            // gives "'a','b'". An empty list gives "".
            for (; i < GetCount(); i++)
            {
                if (i > 0) s = s + sep;
                s = s + str + Get(i + 1) + str;
            }
            return s;
        }

        /// <summary>
        /// 指定した文字列を配列に格納する
        /// </summary>
        /// <param name="str">配列格納文字列</param>
        /// <param name="sep">区切り文字（デフォルトはタブ【\t】）</param>
        /// <param name="trim">true:各要素の前後1文字を取り除く</param>
        public void Split(string str, string sep = "\t", Boolean trim = false)
        {
            Clear();
            string tmp = "";
            for (int i = 0, l2 = str.Length; i < l2; i++)
            {
                // The input is compared one character at a time, so only a one-character separator
                // matches; "a\t\tb" gives "a", "", "b".
                if (str.Substring(i, 1) == sep)
                {
                    if (trim && tmp.Length >= 2)
                    {
                        // With trim on, an element loses its first and last character, so "'a'"
                        // becomes "a". An empty or one-character element has none to lose.
                        tmp = tmp.Substring(1, tmp.Length - 2);
                    }
                    Add(tmp);
                    tmp = "";
                }
                else
                {
                    tmp = tmp + str.Substring(i, 1);
                }
            }
            if (trim && tmp.Length >= 2)
            {
                tmp = tmp.Substring(1, tmp.Length - 2);
            }
            // The last piece is always added, so an empty input gives one empty element.
            Add(tmp);
        }

        /// <summary>
        /// 指定した配列をクリアし、配列の内容を転写する
        /// </summary>
        /// <param name="arr">配列</param>
        public void CopyTo(ref TextLines arr)
        {
            // The target is filled through Get, so a null element arrives as an empty string.
            arr.Clear();
            for (ulong i = 1; i <= cnt_num; i++)
            {
                arr.Add(Get(i));
            }
        }
    }
}
