/*
 * Declares two delegate types with the standard sender-and-arguments event signature.
 */
using System;

namespace VideoOS.Transact
{
    #region Delegates

    public delegate void NewEventObjEventHandler(object sender, NewEventObjEventArgs e);
    /// <summary>
    /// Takes plain EventArgs, so a stop notification carries no data.
    /// </summary>
    public delegate void StopEventHandlerEventHandler(object sender, EventArgs e);

    #endregion
}
