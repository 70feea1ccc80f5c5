/*
 * Defines what every communication channel has to provide: opening, either directly or through
 * openAsync, plus closing, timeouts and cancelling. It also covers message exchange at two levels.
 * The communicate overloads send a long, short or raw message and return a list of replies, while
 * write, read and readAllData handle single transfers addressed by a DeviceUrl. Subclasses also
 * supply the Data_Sended, Data_Received and Poll events for observers.
 */
#region

using System;
using System.Collections.Generic;
using QUADETOR.Lib;
using QUADETOR.Structures;
using log4net;

#endregion

namespace QUADETOR.Communication
{
    public abstract class AbstractChannel
    {
        /// <summary>
        /// One static logger shared by every subclass and named after AbstractChannel, not after
        /// the concrete channel type.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger
            (typeof (AbstractChannel));

        /// <summary>
        /// These public fields can be set directly by any caller; the base class itself never reads
        /// them or links them to setTimeOuts.
        /// </summary>
        public int Timeout_Connection;
        public int Timeout_Byte;

        public abstract void close();

        public abstract List<MessageQuadetorLong> ANSpartial { get; set; }

        public abstract List<MessageQuadetorLong> communicate(DeviceUrl deviceUrl, MessageQuadetorLong request,
                                                         CommunicationControl cmControl);

        public abstract List<MessageQuadetorShort> communicate(MessageQuadetorShort request,
                                                          CommunicationControl cmControl);


        public abstract List<MessageRaw> communicate(MessageRaw request, int sleep);

        /// <summary>
        /// Zjisti zda je spoje otevreno
        /// </summary>
        /// <value></value>
        /// <returns>True pokud je otevreno</returns>
        public abstract bool isOpen { get; }

        /// <summary>
        /// Otevre spojeni
        /// </summary>
        public abstract void open();

        /// <summary>
        /// Nastavi timeout cekani
        /// </summary>
        /// <param name="ms">Doba v ms</param>
        public abstract void setTimeOuts(int ms);


        public abstract bool write(DeviceUrl deviceUrl, MessageQuadetorLong request);

        public abstract ByteArray read(DeviceUrl deviceUrl, int numberOfBytes);

        public abstract ByteArray readAllData(DeviceUrl deviceUrl, bool WaitForData);

        public abstract IAsyncResult openAsync();

        public abstract event EventHandler<DataSendReceivedEventArgs> Data_Sended;
        public abstract event EventHandler<DataSendReceivedEventArgs> Data_Received;

        public abstract event EventHandler<EventArgs> Poll;

        public abstract void CancelOperation();
    }
}
