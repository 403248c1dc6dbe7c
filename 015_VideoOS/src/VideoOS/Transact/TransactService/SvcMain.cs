/*
 * Decides how the process runs once the licence allows it. Main extends the assembly probing path
 * and rejects a missing licence or an expired trial. It then runs the service under the service
 * control manager, or, with a /debug or -debug argument, runs it in the console until a console
 * control event arrives. In console mode the service, the stop event and the console handler are
 * shared statics: the handler stops the service and signals the event that the main thread waits
 * on.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using VideoOS.Transact.Util;
using VideoOS.CommonUtility;
using System.Threading;

namespace VideoOS.Transact.TransactService
{
	/// <summary>
	/// This class is the Entrance class for the application.
	///
	/// It can be started as a Windows Service with "ServiceBase.Run()" or it can be running in
	/// stand alone mode with no service functionality (only for debugging)
	/// </summary>
	public class SvcMain
    {
        /// <summary>
        ///  Created from CalbeviaTransactService class.
        /// </summary>
        private static CalbeviaTransactService m_Svc;

        /// <summary>
        ///  Handler for handling Console Events - when running non system level (CTRL-C).
        /// </summary>
        private static ConsoleCtrlHandler m_ConsoleHandler;

        /// <summary>
        /// The Stop Event - is signalled by the console handler to core application to enable clean close!
        /// </summary>
        private static ManualResetEvent m_StopEvent;


        /// <summary>
        /// Runs on any console control event. Nulling m_Svc makes later events do nothing, and
        /// setting the event lets RunStandAlone return.
        /// </summary>
        static void ConsoleHandler(ConsoleCtrlHandler.ConsoleEvent consoleEvent)
        {
            if (m_Svc != null)
            {
                m_Svc.Stop();
                m_Svc = null;
                // Covers an event that arrives before RunStandAlone has created m_StopEvent.
                if (m_StopEvent!=null)
                    m_StopEvent.Set();
            }
        }


        static void RunStandAlone()
        {
            CalbeviaTransactService svc = new CalbeviaTransactService();
            m_Svc = svc;
            // Created unsignalled, so WaitOne blocks this thread after Start returns until
            // ConsoleHandler sets it.
            m_StopEvent = new ManualResetEvent(false);
            m_ConsoleHandler = new ConsoleCtrlHandler();
            m_ConsoleHandler.ControlEvent += new ConsoleCtrlHandler.ControlEventHandler(ConsoleHandler);

            svc.Start();
            m_StopEvent.WaitOne();
        }

        

		static void RunAsService()
		{
            // Makes relative paths resolve against the executable's folder, not against the
            // directory the process was started in.
            SetCurrentDirectory();

            ServiceBase[] servicesToRun = new ServiceBase[] 
				{ 
					new CalbeviaTransactService() 
				};

			// Blocks until the service has stopped, after which Main logs and closes the loggers.
			ServiceBase.Run(servicesToRun);
		}

        static bool IsDebug(string[] args)
		{
			bool isDebug = false;
            string debug = "debug";
			string cslash = "/"+debug;
			string cminus = "-"+debug;

			foreach(string arg in args)
			{
				// Case-insensitive match, so -DEBUG and /Debug count while a bare debug does not;
				// empty args give false.
				if (String.Compare(arg, cslash, true) == 0 ||
					String.Compare(arg, cminus, true) == 0)
				{
                    isDebug = true;
					break;
				}
			}
			return isDebug;
		}

		

		static void Main(string[] args)
		{
            TransactLogger.LogDebug("main() started");

            AppendPath();

            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);

            if (mode == InstallationMode.InstallationModeNone)
            {
                TransactLogger.LogError("Failed to validate license!");
                return;
            }

            if (mode == InstallationMode.InstallationModeTrial)
            { 
                DateTime expiryDate=TransactGlobals.GetTrialExpiryDate();

                // Compared with local time; an expiry date earlier than now ends Main before any
                // service is created.
                if (expiryDate < DateTime.Now)
                {
                    TransactLogger.LogError("Trial period exceeded!");
                    return;
                }

            }
			if (IsDebug(args))
			{
				TransactLogger.LogDebug("Running DEBUG");

                Console.WriteLine("Call RunStandAlone()");
                TransactLogger.LogDebug("Call RunStandAlone()");
                Console.WriteLine("");
                Console.WriteLine("Press CTRL-C / CTRL-Break to stop");
                RunStandAlone();
                Console.WriteLine("");
                Console.WriteLine("RunStandAlone() ended");
                TransactLogger.LogDebug("RunStandAlone() ended");
			}
			else	// Run as as service - REAL MODE
			{
				TransactLogger.LogDebug("Call RunAsService()");

				RunAsService();
			}
			TransactLogger.LogDebug("Service main function exits");
			TransactLogger.CloseAllLoggers();	
		}

		

        static void AppendPath()
        {
            string assemblyPath = System.Configuration.ConfigurationManager.AppSettings["assemblyPath"];
            AppDomain all = AppDomain.CurrentDomain;
            // Adds the configured folder to the paths the runtime probes for assemblies in this
            // application domain.
            all.AppendPrivatePath(assemblyPath);
        }

        static void SetCurrentDirectory()
        {
            string dirname = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            System.Environment.CurrentDirectory = dirname;
        }
    }
}
