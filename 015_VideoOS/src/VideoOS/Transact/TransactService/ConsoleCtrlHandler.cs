/*
 * Passes the console control events of the console mode (/debug) on to a handler, so that the
 * service can be stopped cleanly. Ctrl-C and Ctrl-Break arrive through Console.CancelKeyPress; on
 * Unix a SIGTERM (sent by a service manager or kill, and without a terminal the only way to ask
 * the process to end) arrives through Mono's UnixSignal and is passed on as the close event.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace VideoOS.Transact.TransactService
{
	/// <summary>
	/// Handler for console control events (CTRL-C, CTRL-Break, close) when running in console mode.
	/// </summary>
	public class ConsoleCtrlHandler
	{
		/// <summary>
		/// The console control events.
		/// </summary>
		public enum ConsoleEvent
		{
			/// <summary>
			/// CTRL-C was pressed.
			/// </summary>
			CtrlC = 0,

			/// <summary>
			/// CTRL-Break was pressed.
			/// </summary>
			CtrlBreak = 1,

			/// <summary>
			/// The process is asked to close (SIGTERM on Unix).
			/// </summary>
			CtrlClose = 2
		}

		/// <summary>
		/// Handler called with the console event that occurred.
		/// </summary>
		public delegate void ControlEventHandler(ConsoleEvent consoleEvent);

		/// <summary>
		/// Raised on every console control event.
		/// </summary>
		public event ControlEventHandler ControlEvent;

		/// <summary>
		/// Creates the handler and starts listening for console control events.
		/// </summary>
		public ConsoleCtrlHandler()
		{
			Console.CancelKeyPress += new ConsoleCancelEventHandler(OnCancelKeyPress);
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				WatchTermSignal();
		}

		void OnCancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			// Keeps the process alive, so the handler can stop the service and Main can end itself.
			e.Cancel = true;
			Raise(e.SpecialKey == ConsoleSpecialKey.ControlBreak ? ConsoleEvent.CtrlBreak : ConsoleEvent.CtrlC);
		}

		// Kept apart, so Mono.Posix is only loaded where it exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void WatchTermSignal()
		{
			UnixSignal signal = new UnixSignal(Signum.SIGTERM);
			Thread thread = new Thread(delegate()
			{
				signal.WaitOne();
				Raise(ConsoleEvent.CtrlClose);
			});
			thread.IsBackground = true;
			thread.Start();
		}

		void Raise(ConsoleEvent consoleEvent)
		{
			ControlEventHandler handler = ControlEvent;
			if (handler != null)
				handler(consoleEvent);
		}
	}
}
