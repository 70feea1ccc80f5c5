namespace QUADETOR.Types {
	public class CArchiveFinderInformation
	{
		public bool ArchiveIsEmpty;
		public int ArchiveCount;
		public int StartRec;
		public int StopRec;
		public int CurRec;
		// max number of records in archive
		public int MaxRec;
		// max number of memory records in archive
		public int MMaxRec;
		public EArchiveType Archive = EArchiveType.Undefined;
		public int ArchiveLength = 1;
		public int RecRepeat = 10;
		// Interval of register.
		public float RecordInterval;
		// Is routine cycling from 0 or not? 
		public bool isCycling;
	}
}
