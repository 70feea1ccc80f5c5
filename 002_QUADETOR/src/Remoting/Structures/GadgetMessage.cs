/*
 * Carries a timestamp together with the gadget data items sent with it. The empty constructor
 * leaves Time at 0 and the list null.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Sada informaci pro zobrazen
    /// </summary>
    public class GadgetMessage
    {
        public Int64 Time { get; set; }
        public List<DataForGadget> ListOfDataForGadget { get; set; }

        public GadgetMessage()
        {
        }
        public GadgetMessage(long ActualTime, List<DataForGadget> data)
        {
            this.Time = ActualTime;
            this.ListOfDataForGadget = data;
        }
    }
}
