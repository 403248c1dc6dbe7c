/*
 * Shows the wait cursor while a block runs: using (new WaitCursor()) { ... }.
 */
using System;
using System.Windows.Forms;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Shows the wait cursor from its creation until it is disposed, then the cursor shown before.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private Cursor _previous;

        /// <summary>
        /// Shows the wait cursor.
        /// </summary>
        public WaitCursor()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Shows the cursor shown before again.
        /// </summary>
        public void Dispose()
        {
            if (_previous != null)
            {
                Cursor.Current = _previous;
                _previous = null;
            }
        }
    }
}
