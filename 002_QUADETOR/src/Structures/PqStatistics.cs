/*
 * Pairs a list of TPQStatus entries with a list of TWeekStatus entries, and the constructor stores
 * both references as they are passed.
 */
using System.Collections.Generic;
using QUADETOR.Structures.SMP;

namespace QUADETOR.Structures
{
    public class PqStatistics
    {
        public List<TPQStatus> PQStatus;
        public List<TWeekStatus> WeekStatus;

        public PqStatistics(List<TPQStatus> pqStatus, List<TWeekStatus> weekStatus)
        {
            this.PQStatus = pqStatus;
            this.WeekStatus = weekStatus;
        }
    }
}
