using System.Collections.Generic;

namespace Betting
{
    class RecordTable
    {
        public Dictionary<string, TimedRecord> records;

        public RecordTable() => records = new();

        public void Bind(BetModes modes)
        {
            if (modes == null)
            {
                return;
            }

            modes.A(AddRecord);
            modes.A(AppendText);
            modes.A(SetPlacement);
        }

        public void ClearRecords() => records.Clear();

        public void AddRecord(object sender, string key, string body, string title, GameType kind, uint level, uint weight, bool first, bool second, int extra) => records.Add(key, new TimedRecord
        {
            Key = key,
            Body = body,
            Title = title,
            Kind = kind,
            Level = level,
            Weight = weight
        });

        public void AppendText(object sender, string key, string text, bool append)
        {
            TimedRecord record = records.GetValueOrDefault(key);
            if (record == null)
            {
                return;
            }
            if (append)
            {
                record.Label = record.Label + text;
                return;
            }
            record.Label = text;
        }

        public void SetPlacement(object sender, string key, TableStatus placement, string note)
        {
            TimedRecord record = records.GetValueOrDefault(key);
            if (record == null)
            {
                return;
            }
            record.Placement = placement;
            record.Note = note;
        }
    }
}
