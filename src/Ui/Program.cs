/*
 * Enables visual styles, makes controls draw text with GDI by default, then runs the message loop
 * on MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace Ui
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
