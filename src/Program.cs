/*
 * Starts the Windows Forms message loop with AppMain as its context; any exception escaping
 * startup or the loop, such as AppMain's missing-file error, ends the program without a message.
 */
using System;
using System.Windows.Forms;

namespace proxy2
{
    /// <summary>
    /// アプリケーションの入り口
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new AppMain());
            }
            catch (Exception)
            {
            }
        }
    }
}
