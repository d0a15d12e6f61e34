/*
 * Carries an exception to event handlers; the constructor always sets the message type to Error
 * and leaves Message unset.
 */
using System;
using System.Windows.Forms;

namespace Talrorio.Depot.App
{
    public class AppEventArgs : EventArgs
    {
        //Exception
        public Exception Exception { get; set; }

        //Nachrichten Typ
        public EMsgType MessageType { get; set; }

        //Nachricht
        public string Message { get; set; }

        public AppEventArgs(Exception ex)
        {
            MessageType = EMsgType.Error;
            Exception = ex;
        }
    }
}
