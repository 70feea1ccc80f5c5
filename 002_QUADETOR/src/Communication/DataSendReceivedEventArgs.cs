using System;

using QUADETOR.Structures;

namespace QUADETOR.Communication
{
    /// <summary>
    /// Pro odesilání dat pomocí události DataSendReceived
    /// </summary>
    public class DataSendReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Pole bytů určené k odeslání.
        /// </summary>
        public ByteArray data;
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ba">Pole bytů k odeslání</param>
        public DataSendReceivedEventArgs(ByteArray ba)
        {
            // The payload is stored as passed, with no null check, so handlers should allow data
            // to be null.
            data = ba;
        }
    }
}
