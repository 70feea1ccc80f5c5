/*
 * Holds an inclusive address range: archiveCount is stop - start + 1, so 10-14 gives 5, and when
 * both ends are equal ToString prints the single address.
 */
using System;

namespace QUADETOR.Types
{
	/// <summary>
	/// Contiguous range of archive addresses, both ends included (DownloadProgressSummary).
	/// </summary>
	public class ArchiveInterval
	{
		public uint startAddress;
		public uint stopAddress;

		public ArchiveInterval(uint start, uint stop)
		{
			this.startAddress = start;
			this.stopAddress = stop;
		}

		public uint archiveCount
		{
			get { return stopAddress - startAddress + 1; }
		}

		public override string ToString()
		{
			if (startAddress == stopAddress)
				return startAddress.ToString();
			return startAddress + "-" + stopAddress;
		}
	}
}
