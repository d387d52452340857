/*
 * Keeps one TimedRecord per table key and updates it from BetModes notifications: Bind subscribes
 * three handlers, AddRecord creates entries, and SetHistory and SetStatus change only entries that
 * already exist.
 */
using System.Collections.Generic;

namespace Betting
{
    class RecordTable
    {
        /// <summary>
        /// Keyed by the key passed to AddRecord, which is also stored in TimedRecord.Key.
        /// </summary>
        public Dictionary<string, TimedRecord> records;

        public RecordTable() => records = new();

        public void Bind(BetModes modes)
        {
            if (modes == null)
            {
                return;
            }

            modes.Subscribe(AddRecord);
            modes.Subscribe(SetHistory);
            modes.Subscribe(SetStatus);
        }

        public void ClearRecords() => records.Clear();

        /// <summary>
        /// Dictionary.Add throws on a key already present, so a table listed again needs
        /// ClearRecords first.
        /// </summary>
        public void AddRecord(object sender, string key, string seats, string title, GameType kind, uint minBet, uint maxBet, bool first, bool open, int position) => records.Add(key, new TimedRecord
        {
            Key = key,
            Seats = seats,
            Title = title,
            Kind = kind,
            MinBet = minBet,
            MaxBet = maxBet
        });

        public void SetHistory(object sender, string key, string history, bool append)
        {
            TimedRecord record = records.GetValueOrDefault(key);
            // Updates for keys never added are dropped without notice.
            if (record == null)
            {
                return;
            }
            if (append)
            {
                // Appending also goes through the History setter, so the record's Age restarts on
                // every update; "AB" appended with "C" gives "ABC".
                record.History = record.History + history;
                return;
            }
            record.History = history;
        }

        public void SetStatus(object sender, string key, TableStatus status, string dealer)
        {
            TimedRecord record = records.GetValueOrDefault(key);
            if (record == null)
            {
                return;
            }
            record.Status = status;
            record.Dealer = dealer;
        }
    }
}
