/*
 * Test response holding recorded time values, two CPU figures and device and operation counts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    public class ResponseTesting
    {
        public List<Int64> ListInt64 { get; set; }
        public float Cpu { get; set; }
        public float CpuApp { get; set; }
        public int DeviceCount { get; set; }
        public int OpsCount { get; set; }

        #region Works with list
        /// <summary>
        /// Creates the list on first use, then appends, keeping duplicates and call order.
        /// </summary>
        public void SetTime(Int64 value)
        {
            if (this.ListInt64 == null)
            {
                this.ListInt64 = new List<long>();
            }
            this.ListInt64.Add(value);
        }       
        #endregion
    }
}
