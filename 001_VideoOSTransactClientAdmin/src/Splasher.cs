//
// Use to start and stop the splash screen.
// Calling Close() before the splash screen has started will either
// go unnoticed if the thread hasn't been started, or
// keep the splashscreen up notoriously long, while the UI thread is working

using System;
using System.Windows.Forms;
using System.Threading;

namespace VideoOs.Transact.ClientAdmin
{
    public class Splasher
    {
        static SplashForm MySplashForm;
        static Thread MySplashThread;
        // Set once the splash is on screen (or failed to open).
        static readonly ManualResetEvent MySplashShown = new ManualResetEvent(false);

        /// <summary>
        /// The splash form runs its own message loop on this thread, so it keeps painting while the
        /// UI thread is busy.
        /// </summary>
        static void ShowThread()
        {
            try
            {
                MySplashForm = new SplashForm();
                MySplashForm.Shown += delegate { MySplashShown.Set(); };
                Application.Run(MySplashForm);
            }
            finally
            {
                MySplashShown.Set();
            }
        }

        static public void Show() {
            // Only one splash thread is ever started; later calls are ignored until Close clears
            // it.
            if (MySplashThread != null)
                return;
            MySplashThread = new Thread(new ThreadStart(ShowThread));
            // As a background thread it cannot keep the process alive if Close is never called.
            MySplashThread.IsBackground = true;
            MySplashThread.SetApartmentState(ApartmentState.STA);
            MySplashThread.Start();
            // The UI thread goes on once the splash is up: Mono's drawing library is not safe
            // for two threads that create their windows and fonts at the same time.
            MySplashShown.WaitOne();
        }
        static public void Close()
        {
            if (MySplashThread == null)
                return;
            // If the thread has not yet created the form, Close does nothing and keeps the thread
            // reference.
            if (MySplashForm == null)
                return;
            try
            {
                // The close is run on the splash thread that owns the form. Errors, for example
                // when the handle is not yet created, are ignored.
                MySplashForm.Invoke(new MethodInvoker(MySplashForm.Close));
            }
            catch (Exception)
            {
            }
            MySplashThread = null;
            MySplashForm = null;
        }
    }

}
