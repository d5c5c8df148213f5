using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;


namespace Helpers
{
    public class Util
    {
        /// <summary>
        /// ディレクトリを検索するメソッド
        /// </summary>
        /// <param name="path">検索するディレクトリのパス名</param>
        /// <param name="wild">検索文字列</param>
        /// <param name="flg">ファイル・フォルダ指定(false:ファイル true:ディレクトリ)</param>
        /// <param name="sub">true:サブディレクトリ指定 false:直下限定</param>
        /// <returns>ファイル名一覧</returns>
        public static String[] FindPaths(String path, String wild, bool flg = false, bool sub = false)
        {
            // Collects this directory's matches first; when sub is set, each subdirectory's
            // results follow, depth-first.
            var arrlist = new System.Collections.Specialized.StringCollection();

            // A missing or unreadable directory throws here. The catch leaves it contributing no
            // matches, and the search goes on.
            try
            {
                if (flg)
                {
                    foreach (string ts in System.IO.Directory.GetDirectories(path, wild))
                    {
                        arrlist.Add(ts);
                    }
                }
                else
                {
                    foreach (string ts in System.IO.Directory.GetFiles(path, wild))
                    {
                        arrlist.Add(ts);
                    }
                }
            }
            catch
            {

            }
            if (!sub)
            {
                String[] arr = new string[arrlist.Count];
                arrlist.CopyTo(arr, 0);

                return arr;
            }
            else
            {
                try
                {
                    // The recursive call passes sub on, so it searches the whole tree below path.
                    // arrchild is never null, because each call returns an array.
                    foreach (String p in System.IO.Directory.GetDirectories(path))
                    {
                        String[] arrchild = FindPaths(p, wild, flg, sub);
                        if (arrchild != null)
                        {
                            arrlist.AddRange(arrchild);
                        }
                    }
                }
                catch
                {

                }

                String[] arrRet = new string[arrlist.Count];
                arrlist.CopyTo(arrRet, 0);

                return arrRet;
            }
        }

        /// <summary>
        /// 指定した小数以下を切り捨てる
        /// </summary>
        /// <param name="db">対象数値</param>
        /// <param name="num">桁数</param>
        /// <returns>指定した小数以下を切り捨てた数値</returns>
        public static double RoundDown(double db, Int32 num)
        {
            // Reckoned in decimal: 0.29 * 100 is 28.999999999999996 in double and would give 0.28.
            decimal x = (decimal)Math.Pow(10, num);
            // Truncates toward zero: with num 2, 1.239 gives 1.23 and -1.239 gives -1.23. A
            // negative num works on tens, so RoundDown(123, -1) gives 120. A product beyond the
            // decimal range throws OverflowException.
            if (db > 0)
            {
                return (double)(Math.Floor((decimal)db * x) / x);
            }
            else
            {
                return (double)(Math.Ceiling((decimal)db * x) / x);
            }
        }

        /// <summary>
        /// 指定した小数以下を切り上げる
        /// </summary>
        /// <param name="db">対象数値</param>
        /// <param name="num">桁数</param>
        /// <returns>指定した小数以下を切り上げた数値</returns>
        public static double RoundUp(double db, Int32 num)
        {
            // Reckoned in decimal: 1.1 * 100 is 110.00000000000001 in double and would give 1.11.
            decimal x = (decimal)Math.Pow(10, num);
            // Rounds away from zero: with num 2, 1.231 gives 1.24 and -1.231 gives -1.24.
            if (db > 0)
            {
                return (double)(Math.Ceiling((decimal)db * x) / x);
            }
            else
            {
                return (double)(Math.Floor((decimal)db * x) / x);
            }
        }

        /// <summary>
        /// 指定した少数以下を四捨五入する
        /// </summary>
        /// <param name="db">対象数値</param>
        /// <param name="num">桁数</param>
        /// <returns>指定した小数以下を四捨五入した数値</returns>
        public static double RoundHalf(double db, Int32 num)
        {
            // Reckoned in decimal: 1.005 * 100 is 100.49999999999999 in double and would give 1.
            decimal x = (decimal)Math.Pow(10, num);
            // Halves go away from zero: with num 0, 2.5 gives 3 and -2.5 gives -3, not the
            // banker's 2 and -2.
            return (double)(Math.Round((decimal)db * x, MidpointRounding.AwayFromZero) / x);
        }

        /// <summary>
        /// 文字列のマッチングチェック
        /// </summary>
        /// <param name="str">対象文字列</param>
        /// <param name="wild">検索文字列</param>
        /// <returns>マッチングチェック結果 true:マッチ false:アンマッチ</returns>
        public static bool IsLike(string str, string wild)
        {
            // Singleline lets * and ? match line breaks too. The anchors make the whole string
            // match, so "*.txt" matches "a.txt" but not "a.txt.bak".
            return Regex.IsMatch(str, wild2reg(wild), RegexOptions.Singleline);
        }

        /// <summary>
        /// ワイルドカード指定をRegex用の文字列へ変換する
        /// </summary>
        /// <param name="reg">検索文字列(ワイルドカード)</param>
        /// <returns>検索文字列(Regex用)</returns>
        private static string wild2reg(string reg)
        {
            string t = "";
            for (int i = 0; i < reg.Length; i++)
            {
                // Only ? and * are translated; every other character is escaped, so "." and "("
                // match only themselves.
                if (reg.Substring(i, 1) == "?")
                {
                    t += ".";
                }
                else if (reg.Substring(i, 1) == "*")
                {
                    t += ".*";
                }
                else
                {
                    t += Regex.Escape(reg.Substring(i, 1));
                }
            }
            // With the anchors added, "a?c*" becomes "^a.c.*$".
            t = "^" + t + "$";

            return t;
        }

        /// <summary>
        /// 文字列を整数(Int64)として返す
        /// </summary>
        /// <param name="str">対象の文字列</param>
        /// <returns>文字列の整数</returns>
        public static Int64 ToLong(String str)
        {
            try
            {
                // Anything Convert.ToInt64 rejects, such as "12.5", "abc" or a value out of range,
                // gives 0.
                return Convert.ToInt64(str);
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// 文字列を整数(Int32)として返す
        /// </summary>
        /// <param name="str">対象の文字列</param>
        /// <returns>文字列の整数</returns>
        public static Int32 ToInt(String str)
        {
            try
            {
                // Works like ToLong but for Int32, so "3000000000" is out of range and gives 0.
                return Convert.ToInt32(str);
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// 文字列を数値として返す
        /// </summary>
        /// <param name="str">対象の文字列</param>
        /// <returns>文字列の数値</returns>
        public static Double ToDouble(String str)
        {
            // Non-numeric text gives 0, so a caller cannot tell "0" from bad input without calling
            // IsNumber.
            if (IsNumber(str))
            {
                return Convert.ToDouble(str);
            }
            return 0;
        }

        /// <summary>
        /// 文字列を日付として返す
        /// </summary>
        /// <param name="str">対象の文字列</param>
        /// <returns>文字列の日付</returns>
        public static DateTime ToDate(String str)
        {
            if (IsDate(str))
            {
                return Convert.ToDateTime(str);
            }
            // Text that is not a date gives a fixed fallback date instead of throwing.
            return Convert.ToDateTime("1900/01/01");
        }

        /// <summary>
        /// 文字列の値が数値かを判定する
        /// </summary>
        /// <param name="str">判定したい文字列</param>
        /// <returns>数値か否か true:数値であった false:数値でない</returns>
        public static Boolean IsNumber(String str)
        {
            try
            {
                // double.Parse accepts surrounding spaces, exponents and the current culture's
                // thousands separators, so " 12 " and "1e3" count as numbers. Null or empty text
                // gives false.
                double.Parse(str);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 文字列の値が日付として成り立つか判定する
        /// </summary>
        /// <param name="str">判定したい文字列</param>
        /// <returns>日付か否か true:日付であった false:日付でない</returns>
        public static Boolean IsDate(String str)
        {
            // DateTime.Parse follows the current culture; null, empty or unparsable text gives
            // false.
            try
            {
                //日付として解釈
                DateTime.Parse(str);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 文字列を引数で指定した文字列から指定した長さ分の文字列を返す
        /// </summary>
        /// <param name="str">対象となる文字列</param>
        /// <param name="num">取得開始位置</param>
        /// <param name="len">取得文字列長</param>
        /// <returns>切り出し文字列</returns>
        public static string Mid(string str, int num, int len)
        {
            // num is 1-based: Mid("abcdef", 2, 3) gives "bcd". A num of 0 or less, a negative len,
            // a null string or a num past the end all give "".
            if (num <= 0)
            {
                return "";
            }
            if (len < 0)
            {
                return "";
            }
            if (str == null || str.Length < num)
            {
                return "";
            }
            // A length that runs past the end is cut to the rest: Mid("abc", 2, 10) gives "bc".
            if (str.Length < num + len)
            {
                return str.Substring(num - 1);
            }
            return str.Substring(num - 1, len);
        }

        /// <summary>
        /// 文字列を引数で指定した文字列から指定した文字列の先頭位置から最後まで文字列を返す
        /// </summary>
        /// <param name="str">切り出し対象の文字列</param>
        /// <param name="num">開始位置</param>
        /// <returns>切り出した文字列</returns>
        public static string Mid(string str, int num)
        {
            // Passing the full length always reaches the end: Mid("abc", 2) gives "bc", and a null
            // str gives "".
            return Mid(str, num, (str ?? "").Length);
        }

        /// <summary>
        /// 文字列を引数で指定した文字列の先頭から指定した長さ分の文字列を返す
        /// </summary>
        /// <param name="str">切り出し対象の文字列</param>
        /// <param name="num">切り出し文字列長</param>
        /// <returns>文字列</returns>
        public static string Left(string str, int num)
        {
            if (num < 0)
            {
                return "";
            }
            if (str == null)
            {
                return "";
            }
            // A count at or above the length returns the whole string: Left("ab", 5) gives "ab".
            if (str.Length <= num)
            {
                return str;
            }
            return str.Substring(0, num);
        }

        /// <summary>
        /// 文字列を引数で指定した文字列の右から指定した長さ分の文字列を返す
        /// </summary>
        /// <param name="str">切り出し対象の文字列</param>
        /// <param name="num">切り出し文字列長</param>
        /// <returns>文字列</returns>
        public static string Right(string str, int num)
        {
            if (num < 0)
            {
                return "";
            }
            if (str == null)
            {
                return "";
            }
            if (str.Length <= num)
            {
                return str;
            }
            // Takes the last num characters: Right("abcdef", 2) gives "ef", and num 0 gives "".
            return str.Substring(str.Length - num, num);
        }

        // 地味に使うので忘れないこと
        public static void DoEvents()
        {
            // Processes pending window messages on the calling thread; MainForm calls it inside
            // delegates posted to the UI thread.
            Application.DoEvents();
        }
    }
}
