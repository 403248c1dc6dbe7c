/*
 * Stand-in for the SQL Server Express setup (sqlexpr.exe), a host program. Here the database
 * engine is PostgreSQL with the SQL Server stand-in (out/SqlServer/SqlServer.exe) in front of it,
 * so "installing" the instance makes sure both run, makes the login sa with the password given as
 * SAPWD (SQL security), and starts the SQL Browser that tells clients the port of the instance
 * named by INSTANCENAME; it also makes the instance's folder below Program Files, where the
 * installer looks for old data files. The other options of the real setup (accounts, features,
 * -QB /QB) have nothing to do here. Exit code 0 when the instance is ready.
 * Settings as for the SQL Server stand-in: SQLSERVER_LISTEN (default 127.0.0.1:14330),
 * SQLSERVER_POSTGRES (default 127.0.0.1:5432, a cluster of this machine that psql reaches as the
 * user postgres).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace SqlExpressSetup
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "/BROWSER")
            {
                SqlBrowser.Run(args[1], int.Parse(args[2]));
                return 0;
            }

            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0)
                    options[arg.Substring(0, equals)] = arg.Substring(equals + 1).Trim('"');
            }
            string password, instance;
            if (!options.TryGetValue("SAPWD", out password) || !options.TryGetValue("INSTANCENAME", out instance))
            {
                Console.Error.WriteLine("Usage: sqlexpr INSTANCENAME=<name> SAPWD=<password> [other options of the setup]");
                return 1;
            }
            string listen = Environment.GetEnvironmentVariable("SQLSERVER_LISTEN") ?? "127.0.0.1:14330";
            string postgres = Environment.GetEnvironmentVariable("SQLSERVER_POSTGRES") ?? "127.0.0.1:5432";
            string here = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                // The engine: PostgreSQL's first cluster on this machine.
                if (!Answers(postgres))
                {
                    string[] cluster = Run("pg_lsclusters", "-h", null, null).Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    Run("pg_ctlcluster", cluster[0] + " " + cluster[1] + " start", null, null);
                }

                // SQL security: the login sa with the given password (a superuser, as sa is).
                Run("su", "postgres -c 'psql -q -p " + postgres.Substring(postgres.LastIndexOf(':') + 1) + " -v ON_ERROR_STOP=1 -v pw=\"$SA_PW\"'", password,
                    "SELECT 'CREATE ROLE sa' WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'sa') \\gexec\n" +
                    "SELECT format('ALTER ROLE sa LOGIN SUPERUSER PASSWORD %L', :'pw') \\gexec\n");

                // The instance's network end: the SQL Server stand-in.
                if (!Answers(listen))
                {
                    string server = Path.GetFullPath(Path.Combine(here, "../../SqlServer/SqlServer.exe"));
                    Detach("mono \"" + server + "\" --listen " + listen + " --postgres " + postgres);
                    for (int i = 0; i < 50 && !Answers(listen); i++)
                        Thread.Sleep(200);
                    if (!Answers(listen))
                        throw new Exception("The SQL Server stand-in did not start: " + server);
                }

                // The instance's folder, where the setup puts its data files and where the
                // installer looks for old ones (none here: the data lives in PostgreSQL).
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + Path.DirectorySeparatorChar
                    + Path.Combine(Path.Combine(Path.Combine("Microsoft SQL Server", "MSSQL.1"), "MSSQL"), "Data"));

                // The SQL Browser, unless one runs already (it holds the browser's UDP port).
                if (SqlBrowser.PortFree())
                    Detach("mono \"" + Assembly.GetExecutingAssembly().Location + "\" /BROWSER \"" + instance + "\" " + listen.Substring(listen.LastIndexOf(':') + 1));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SQL Server Express setup failed: " + e.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Whether something accepts TCP connections at HOST:PORT.
        /// </summary>
        private static bool Answers(string address)
        {
            int colon = address.LastIndexOf(':');
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a program to its end, with the password in SA_PW and input on its standard input;
        /// returns its output, or throws when it fails.
        /// </summary>
        private static string Run(string program, string arguments, string password, string input)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            if (password != null)
                info.EnvironmentVariables["SA_PW"] = password;
            using (Process process = Process.Start(info))
            {
                if (input != null)
                    process.StandardInput.Write(input);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception(program + " failed with exit code " + process.ExitCode);
                return output;
            }
        }

        /// <summary>
        /// Starts a command line in a session of its own that outlives the setup, its output going
        /// to sqlexpress-standin.log in the temporary folder.
        /// </summary>
        private static void Detach(string commandLine)
        {
            ProcessStartInfo info = new ProcessStartInfo("setsid", "sh -c 'exec " + commandLine + " </dev/null >>\"$LOG\" 2>&1'");
            info.UseShellExecute = false;
            info.EnvironmentVariables["LOG"] = Path.Combine(Path.GetTempPath(), "sqlexpress-standin.log");
            Process.Start(info);
        }
    }
}
