/*
 * Describes one listed table and stamps the time of its last history change.
 */
using System;

namespace Betting
{
    class TimedRecord
    {
        public string Key = "";
        public string Seats = "";
        public string Title = "";
        public string Dealer = "";
        public GameType Kind;
        public uint MinBet = 0;
        public uint MaxBet = 0;
        public TableStatus Status = TableStatus.Value0;
        private string history = "";
        private ulong historyTime = 0;

        public string History
        {
            get => history;
            set
            {
                history = value;
                historyTime = (ulong)Environment.TickCount64;
            }
        }

        /// <summary>
        /// Milliseconds since History was last assigned, or ulong.MaxValue if it never was:
        /// assigned at tick 5000 and read at 7500, it gives 2500.
        /// </summary>
        public ulong Age => historyTime == 0 ? ulong.MaxValue : ((ulong)Environment.TickCount64 - historyTime);
    }
}
