// Stand-in for SQL Server: a small TDS server on this machine that hands SQL batches and
// procedure calls on to PostgreSQL (through Npgsql). A batch goes to PostgreSQL as it is, with its
// @name parameters; a procedure call `Foo @A` becomes `SELECT * FROM dbo.foo("a" => ...)`.
//
// Settings (a command-line argument wins over the environment variable, which wins over the default):
//   --listen HOST:PORT    SQLSERVER_LISTEN    address the stand-in listens on     default 127.0.0.1:14330
//   --postgres HOST:PORT  SQLSERVER_POSTGRES  PostgreSQL server it hands on to     default 127.0.0.1:5432
// The login's user and password are PostgreSQL's; database `master` is PostgreSQL's `postgres`.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    ///     Accepts TDS clients and serves each on its own thread.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string listen = Setting(args, "--listen", "SQLSERVER_LISTEN", "127.0.0.1:14330");
            string postgres = Setting(args, "--postgres", "SQLSERVER_POSTGRES", "127.0.0.1:5432");
            int colon = listen.LastIndexOf(':');
            TcpListener listener = new TcpListener(IPAddress.Parse(listen.Substring(0, colon)), int.Parse(listen.Substring(colon + 1)));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on {0}, handing on to PostgreSQL at {1}", listen, postgres);
            colon = postgres.LastIndexOf(':');
            string pgHost = postgres.Substring(0, colon);
            int pgPort = int.Parse(postgres.Substring(colon + 1));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                TdsSession session = new TdsSession(client, pgHost, pgPort);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        private static string Setting(string[] args, string option, string variable, string fallback)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == option)
                {
                    return args[i + 1];
                }
            }
            return Environment.GetEnvironmentVariable(variable) ?? fallback;
        }
    }
}
