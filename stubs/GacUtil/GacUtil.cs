/*
 * Stand-in for GacUtil.exe, the host's global assembly cache tool that the COM installer runs from
 * DotNetTools: hands its command (/i <assembly path>, /u <assembly name>, ...) on to Mono's gacutil,
 * which takes the same switches. Where MONO_GAC_PREFIX moves the cache that Mono reads, the
 * command is pointed at that cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GacUtil
{
    static class Program
    {
        static int Main(string[] args)
        {
            List<string> arguments = new List<string>(args);
            string prefix = Environment.GetEnvironmentVariable("MONO_GAC_PREFIX");
            if (!string.IsNullOrEmpty(prefix))
            {
                arguments.Add("-root");
                arguments.Add(Path.Combine(prefix.Split(Path.PathSeparator)[0], "lib"));
            }
            // Mono's gacutil is a command on the path; its assembly cannot be run in this process,
            // whose assembly has the same name.
            string commandLine = "";
            foreach (string argument in arguments)
                commandLine += " \"" + argument.Replace("\"", "\\\"") + "\"";
            ProcessStartInfo startInfo = new ProcessStartInfo("gacutil", commandLine);
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
