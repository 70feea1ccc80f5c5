/*
 * Tracks the progress of a download. It counts completed against planned operations for a time
 * estimate, keeps five lists of failed archive address ranges (bad CRC, bad structure, bad reply,
 * store error, time-out), and holds display text with error flags. The Add methods merge each new
 * address or interval into the last range of its list when adjacent, so failures in sequence stay
 * one range. The ToString methods and counters report those ranges, and TotalBadRec sums their
 * archive counts. ResetProgress restores the constructor's state without touching dowM or the
 * display fields.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Types
{
	public class DownloadProgressSummary
	{
		public bool TT_Enabled = false;
		public bool ShowErrorMessage = false;
		private string _ErrorMessage = null;
		public string Caption = "";
		public string AdditionText = "";
		public bool SkipArchive = false;
		public float TransferSpeed;
		public bool StoreArchiveToDB = false;
		public bool WaitingToEnd;
		public bool Close;
		public Lib.DownloadManager dowM;

		public DownloadProgressSummary(uint operationCount, Lib.DownloadManager dowM)
		{
			this.dowM = dowM;
			this._BadCrcList = new List<ArchiveInterval>();
			this._BadStructure = new List<ArchiveInterval>();
			this._BadReplyList = new List<ArchiveInterval>();
			this._StoreErrorList = new List<ArchiveInterval>();
			this._TimeOutList = new List<ArchiveInterval>();
			
			// Start and last-operation stamps begin equal, so EstimatedTaskTime stays 0 until
			// completions are recorded later.
			this._startTime = this._lastOperationTime = DateTime.Now;
			this._operationCount = operationCount;
			this.OperationsCompleted = 0;
		}

		public void ResetProgress(uint operationCount)
		{
			this._BadCrcList = new List<ArchiveInterval>();
			this._BadStructure = new List<ArchiveInterval>();
			this._BadReplyList = new List<ArchiveInterval>();
			this._StoreErrorList = new List<ArchiveInterval>();
			this._TimeOutList = new List<ArchiveInterval>();
			
			this._startTime = this._lastOperationTime = DateTime.Now;
			this._operationCount = operationCount;
			this.OperationsCompleted = 0;
		}
		
		/// <summary>
		/// Joins at most upperLimit ranges with commas and appends ", ..." when the list has more;
		/// three ranges with limit 2 give "a, b, ...".
		/// </summary>
		static string intervalsToString (List<ArchiveInterval> list, int upperLimit)
		{
			string result = "";
			for (int i=0; i<upperLimit && i<list.Count; i++)
			{
				if (i != 0)
					result += ", ";
				result += list[i].ToString();
			}
			
			if (list.Count>upperLimit)
				result += ", ...";

			return result;
		}
		
		/// <summary>
		/// Only the last range is checked: an address one below its start or one above its stop
		/// extends it, anything else opens a new single-address range. With a last range of 10-12,
		/// 13 gives 10-13 and 9 gives 9-12, but 11 or 20 start new ranges, so repeats are not
		/// merged.
		/// </summary>
		public static void AddLastAddress (List<ArchiveInterval> list, uint address)
		{
			ArchiveInterval lastItem = getLastInterval(list);
			if (lastItem == null)
			{
				list.Add(new ArchiveInterval(address, address));
				return;
			}
			
			if (lastItem.startAddress-1 == address)
			{
				lastItem.startAddress = address;
				return;
			}
			if (lastItem.stopAddress+1 == address)
			{
				lastItem.stopAddress = address;
				return;
			}
			
			list.Add(new ArchiveInterval(address, address));
			return;
		}
		
		/// <summary>
		/// Same rule for a whole interval: it joins the last range if it ends just before that
		/// range's start or begins just after its stop. Otherwise the passed instance itself is
		/// appended and may later be widened by merges.
		/// </summary>
		public static void AddLastInterval (List<ArchiveInterval> list, ArchiveInterval interval)
		{
			ArchiveInterval lastItem = getLastInterval(list);
			if (lastItem == null)
			{
				list.Add(interval);
				return;
			}
			
			if (lastItem.startAddress-1 == interval.stopAddress)
			{
				lastItem.startAddress = interval.startAddress;
				return;
			}
			if (lastItem.stopAddress+1 == interval.startAddress)
			{
				lastItem.stopAddress = interval.stopAddress;
				return;
			}
			
			list.Add(interval);
			return;
		}
		
		/// <summary>
		/// Counts archives across all five lists; the per-list counters below count ranges instead.
		/// </summary>
		public int TotalBadRec
		{
			get
			{
				uint result = 0;
				for (int i=0; i<this._BadCrcList.Count; i++)
					result += this._BadCrcList[i].archiveCount;

				for (int i=0; i<this._BadStructure.Count; i++)
					result += this._BadStructure[i].archiveCount;

				for (int i=0; i<this._BadReplyList.Count; i++)
					result += this._BadReplyList[i].archiveCount;

				for (int i=0; i<this._StoreErrorList.Count; i++)
					result += this._StoreErrorList[i].archiveCount;

				for (int i=0; i<this._TimeOutList.Count; i++)
					result += this._TimeOutList[i].archiveCount;

				return (int)result;
			}
		}
		
		public int TotalStoreErrors
		{
			get
			{
				uint result = 0;
				for (int i=0; i<this._StoreErrorList.Count; i++)
					result += this._StoreErrorList[i].archiveCount;

				return (int)result;
			}
		}
		
		
		public static ArchiveInterval getLastInterval(List<ArchiveInterval> list)
		{
			if (list == null || list.Count<1)
				return null;

			return list[list.Count-1];
		}
		
		/// <summary>
		/// Setting a message, even null, turns on both TT_Enabled and ShowErrorMessage; nothing
		/// here turns them off.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return this._ErrorMessage;
			}
			set
			{
				this.TT_Enabled = true;
				this.ShowErrorMessage = true;
				this._ErrorMessage = value;
			}
		}

		
		
		
		// operations-progress
		// time-estimate
		
		private DateTime _startTime;
		public DateTime StartTime
		{
			get { return this._startTime; }
		}
		
		private DateTime _lastOperationTime;
		public DateTime lastOperationTime
		{
			get { return this._lastOperationTime; }
			set { this._lastOperationTime = value; }
		}

		public uint MissingOperations
		{
			get
			{
				return (uint)((long)this.OperationCount - this.OperationsCompleted);
			}
		}

		/// <summary>
		/// Average seconds per completed operation, e.g. 60 s over 12 operations gives 5. It is 0
		/// when under 10 seconds lie between start and the last completion, or when nothing has
		/// completed.
		/// </summary>
		public double EstimatedTaskTime
		{
			get
			{
				TimeSpan timeDiff = this.lastOperationTime - this.StartTime;
				if (timeDiff.TotalSeconds < 10 || this._operationsCompleted == 0)
					return 0;
				
				return (this.lastOperationTime - this.StartTime).TotalSeconds / this._operationsCompleted;
			}
		}

		public DateTime estimatedCompletionTime
		{
			get
			{
				// Remaining operations times the average, truncated to whole seconds; 20 missing
				// at 5 s each gives now plus 100 s.
				return DateTime.Now + new TimeSpan (0, 0, (int)(this.MissingOperations*this.EstimatedTaskTime));
			}
		}

		
		private uint _operationCount;
		public uint OperationCount
		{
			get { return this._operationCount; }
			set { this._operationCount = value; }
		}
		
		private int _operationsCompleted;
		public int OperationsCompleted
		{
			get { return this._operationsCompleted; }
			// Every assignment stamps the current time, so the estimate measures elapsed time up
			// to the last assignment.
			set
			{
				this.lastOperationTime = DateTime.Now;
				this._operationsCompleted = value;
			}
		}
		
		private List<ArchiveInterval> _BadCrcList;
		public void AddBadCrc (uint address)
		{
			AddLastAddress(this._BadCrcList, address);
		}
		public string BadCrcToString (int numberOfTokens)
		{
			return intervalsToString(this._BadCrcList, numberOfTokens);
		}
		public int BadCrcCounter
		{
	    	get
	    	{
	    		if (this._BadCrcList == null)
	    			return 0;
	    		
	    		return this._BadCrcList.Count;
	    	}
		}

		
		private List<ArchiveInterval> _BadStructure;
		public void AddBadStructure (uint address)
		{
			AddLastAddress(this._BadStructure, address);
		}
		public int BadStructureCounter
		{
	    	get
	    	{
	    		if (this._BadStructure == null)
	    			return 0;
	    		
	    		return this._BadStructure.Count;
	    	}
		}
		public string BadStructureToString (int numberOfTokens)
		{
			return intervalsToString(this._BadStructure, numberOfTokens);
		}

		
		private List<ArchiveInterval> _BadReplyList;
		/// <summary>
		/// Bad replies and time-outs are recorded as intervals, while the other lists take single
		/// addresses.
		/// </summary>
		public void AddBadReply (ArchiveInterval interval)
		{
			AddLastInterval(this._BadReplyList, interval);
		}
		public string BadReplyToString (int numberOfTokens)
		{
			return intervalsToString(this._BadReplyList, numberOfTokens);
		}
		public int BadReplyCounter
		{
	    	get
	    	{
	    		if (this._BadReplyList == null)
	    			return 0;
	    		
	    		return this._BadReplyList.Count;
	    	}
		}
		
		
		private List<ArchiveInterval> _StoreErrorList;
		public void AddStoreError (uint address)
		{
			AddLastAddress(this._StoreErrorList, address);
		}
		public string StoreErrorToString (int numberOfTokens)
		{
			return intervalsToString(this._StoreErrorList, numberOfTokens);
		}
		public int StoreErrorCounter
		{
	    	get
	    	{
	    		if (this._StoreErrorList == null)
	    			return 0;
	    		
	    		return this._StoreErrorList.Count;
	    	}
		}
		
		private List<ArchiveInterval> _TimeOutList;
		public void AddTimeOut (ArchiveInterval interval)
		{
			AddLastInterval(this._TimeOutList, interval);
		}
		public string TimeOutToString (int numberOfTokens)
		{
			return intervalsToString(this._TimeOutList, numberOfTokens);
		}
		public int TimeOutCounter
		{
	    	get
	    	{
	    		if (this._TimeOutList == null)
	    			return 0;
	    		
	    		return this._TimeOutList.Count;
	    	}
		}
	}
}
