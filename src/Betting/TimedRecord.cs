using System;

namespace Betting
{
    class TimedRecord
    {
        public string Key = "";
        public string Body = "";
        public string Title = "";
        public string Note = "";
        public GameType Kind;
        public uint Level = 0;
        public uint Weight = 0;
        public TableStatus Placement = TableStatus.Value0;
        private string label = "";
        private ulong labelTime = 0;

        public string Label
        {
            get => label;
            set
            {
                label = value;
                labelTime = (ulong)Environment.TickCount64;
            }
        }

        public ulong Age => labelTime == 0 ? 0xFFFFFFFFFFFFFFFF : ((ulong)Environment.TickCount64 - labelTime);
    }
}
