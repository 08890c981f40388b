/*
 * Ends every running process that has a given image name.
 */
using System.Diagnostics;
using System.IO;

namespace sekaibrowser
{
    public static class Win32Util
    {
        /// <summary>
        /// イメージ名 ("ssh.exe") のプロセスをすべて終了する
        /// </summary>
        /// <param name="name"></param>
        public static void TerminateProcessByName(string name)
        {
            // GetProcessesByName expects the name without .exe, so the extension is stripped
            // first.
            foreach (Process p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name)))
            {
                // A process that has already exited or cannot be killed is skipped, but each one
                // is still disposed.
                try
                {
                    p.Kill();
                }
                catch { }
                p.Dispose();
            }
        }
    }
}
