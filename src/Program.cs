/*
 * Keeps only one copy of the player running: the first process to take a named mutex runs the main
 * form and releases the mutex when it closes. A later launch fails to take it, finds the earlier
 * process with the same name and executable path, and restores and activates its main window
 * before exiting.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MyFlashPlayer
{
    static class Program
    {
        const int SW_RESTORE = 9;

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("User32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Mutex mutex = new Mutex(false, "Pelvovan3DPortalFlashPlayer");

            // A zero timeout returns at once: true means this process now owns the mutex, false
            // means another instance holds it.
            if (mutex.WaitOne(0, false))
            {

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());

                // Run returns only after the main form closes, so the mutex stays held for the
                // whole session.
                mutex.ReleaseMutex();

            }
            else
            {
                try
                {
                    //多重起動した場合
                    Process previous = GetPreviousProcess();
                    if (previous != null)
                    {
                        // A zero handle means the earlier process has no main window, so nothing
                        // is activated.
                        if (previous.MainWindowHandle != IntPtr.Zero)
                        {
                            WakeupWindow(previous.MainWindowHandle); //ウィンドウをアクティブにする
                        }
                    }
                }
                catch { }
            }

            mutex.Close();
        }

        //ウィンドウをアクティブにする
        public static void WakeupWindow(IntPtr hWnd)
        {
            if (IsIconic(hWnd)) ShowWindowAsync(hWnd, SW_RESTORE); //非表示だったものを表示状態にする
            SetForegroundWindow(hWnd); //アクティブにする
        }

        //1つ前に起動しているプロセスを取得する
        public static Process GetPreviousProcess()
        {
            Process curProcess = Process.GetCurrentProcess();
            Process[] allProcesses = Process.GetProcessesByName(curProcess.ProcessName);

            foreach (Process checkProcess in allProcesses)
            {
                try
                {
                    // Comparing full executable paths while ignoring case skips same-named
                    // programs from other folders; a process whose module cannot be read throws
                    // and is skipped.
                    if (checkProcess.Id != curProcess.Id
                        && String.Compare(checkProcess.MainModule.FileName, curProcess.MainModule.FileName, true) == 0)
                    {
                        return checkProcess;
                    }
                }
                catch { }
            }
            return null; //見つからなかった場合はnullを返す
        }
    }
}
