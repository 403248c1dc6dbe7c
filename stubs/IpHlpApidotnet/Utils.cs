/*
 * Stand-in for Utils of the IpHlpApidotnet library: the title and the program file of a process
 * of this machine, read from the process list and /proc/<pid>.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Mono.Unix.Native;

namespace IpHlpApidotnet
{
    /// <summary>
    /// Tells about the processes of this machine.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns the title of the process's main window, or the name of its program file when it
        /// has no window, or an empty string when there is no such process.
        /// </summary>
        public static string GetProcessMainWindowTitleByPID(int pid)
        {
            try
            {
                string title = Process.GetProcessById(pid).MainWindowTitle;
                // Mono answers "null" for a process without a window.
                if (!string.IsNullOrEmpty(title) && title != "null")
                    return title;
                return Path.GetFileNameWithoutExtension(GetProcessMainModuleFileNameByPID(pid));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the full path of the program file that the process runs, or an empty string
        /// when it cannot be told. For a program run by Mono this is the program's assembly (the
        /// first argument after Mono's own options), not Mono itself.
        /// </summary>
        public static string GetProcessMainModuleFileNameByPID(int pid)
        {
            string proc = "/proc/" + pid;
            string exe = ReadLink(proc + "/exe");
            if (exe == null)
                return string.Empty;
            try
            {
                if (Path.GetFileName(exe).StartsWith("mono"))
                {
                    string[] args = File.ReadAllText(proc + "/cmdline").Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 1; i < args.Length; i++)
                    {
                        if (!args[i].StartsWith("-"))
                            return Path.GetFullPath(Path.Combine(ReadLink(proc + "/cwd") ?? "/", args[i]));
                    }
                }
            }
            catch (Exception)
            {
                // The process ended; its program file stays Mono.
            }
            return exe;
        }

        /// <summary>
        /// Returns the target of a symbolic link, or null when it cannot be read.
        /// </summary>
        internal static string ReadLink(string path)
        {
            StringBuilder target = new StringBuilder(4096);
            long length = Syscall.readlink(path, target);
            return length < 0 ? null : target.ToString(0, (int)length);
        }
    }
}
