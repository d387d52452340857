/*
 * Tracks one table's current round from BetModes notifications: Bind subscribes the handlers,
 * ApplyFull loads a whole state at once, and StartRound, ChangePhase, SetText, SetRoundResult and
 * CopyValues apply step-by-step changes. The result string Content feeds DisplayText and
 * SplitGroups, while the card grid and Snapshot are cleared at each round start. The countdown
 * only runs in phase Value5, so handlers set phase before assigning RemainingTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Betting
{
    partial class Session
    {
        public string Title = "";
        public string Dealer = "";
        public string TableId = "";
        public string GameId = "";
        public string GameNo = "";
        /// <summary>
        /// Flags above the low 16 bits of a packed value; 0x10005 carries the player pair flag and
        /// has low word 5.
        /// </summary>
        public const int PlayerPairBit = 0x10000;
        public const int BankerPairBit = 0x20000;
        public uint[,] Grid = new uint[2, 3];
        private int gridCount = 0;
        public string Content = "";
        public RoundState phase = RoundState.Value0;
        public int Outcome;
        public int StartOffset;
        public int EndOffset;
        private long timerStart;
        private uint timerDuration = 0;
        public Snapshot Snapshot = new Snapshot();

        public static bool HasPlayerPair(uint value) => (value & PlayerPairBit) == PlayerPairBit;
        public static bool HasBankerPair(uint value) => (value & BankerPairBit) == BankerPairBit;
        /// <summary>
        /// Masks off the flag bits and keeps the low 16 bits as an int.
        /// </summary>
        public static int GetLowWord(uint value) => (int)(value & 0xFFFF);

        /// <summary>
        /// Remaining milliseconds measured with Environment.TickCount64: set to 15000 and read 4000
        /// ms later it gives 11000. Outside Value5, or once elapsed time passes the duration, it
        /// gives 0.
        /// </summary>
        public uint RemainingTime
        {
            get
            {
                if (phase == RoundState.Value5)
                {
                    uint elapsed = (uint)(Environment.TickCount64 - timerStart);
                    if (elapsed <= timerDuration)
                    {
                        return timerDuration - elapsed;
                    }
                }
                return 0;
            }
            // Ignored unless phase is already Value5, which is why callers assign phase first.
            private set
            {
                if (phase == RoundState.Value5)
                {
                    timerDuration = value;
                    timerStart = Environment.TickCount64;
                }
            }
        }

        /// <summary>
        /// Content with every 'T' removed.
        /// </summary>
        public string DisplayText => Content.Replace("T", "");

        /// <summary>
        /// Splits Content into runs of the same 'B' or 'P' and skips all other characters, so they
        /// don't break a run: "BBTBPPB" gives "BBB", "PP", "B".
        /// </summary>
        public List<string> SplitGroups
        {
            get
            {
                List<string> groups = new();
                string current = "";
                string content = Content;
                for (int i = 0; i < content.Length; i++)
                {
                    char symbol = content[i];
                    if (symbol == 'B' || symbol == 'P')
                    {
                        if (current != string.Empty && current[current.Length - 1] != symbol)
                        {
                            groups.Add(current);
                            current = "";
                        }
                        current += symbol.ToString();
                    }
                }
                if (current != string.Empty)
                {
                    groups.Add(current);
                }
                return groups;
            }
        }

        /// <summary>
        /// Snapshot and the countdown fields are left as they are; StartRound clears the Snapshot.
        /// </summary>
        public void Reset()
        {
            Title = "";
            Dealer = "";
            TableId = "";
            GameId = "";
            GameNo = "";
            Content = "";
            phase = RoundState.Value0;
            ClearGrid();
            Outcome = 0;
            StartOffset = 0;
            EndOffset = 0;
        }

        public void Bind(BetModes modes)
        {
            if (modes == null)
            {
                return;
            }

            modes.Subscribe(ApplyFull);
            modes.Subscribe(StartRound);
            modes.Subscribe(ChangePhase);
            modes.Subscribe(SetText);
            modes.Subscribe(SetRoundResult);
            modes.Subscribe(AddCard);
            modes.Subscribe(CopyValues);
            modes.SubscribeSecondaryText(SetSecondary);
        }

        void ClearGrid()
        {
            gridCount = 0;
            for (int row = 0; row < Grid.GetLength(0); row++)
            {
                for (int column = 0; column < Grid.GetLength(1); column++)
                {
                    Grid[row, column] = 0;
                }
            }
        }

        /// <summary>
        /// Cards beyond two rows or three per row are dropped, and missing slots become 0.
        /// RemainingTime is assigned last, so the new phase decides whether the countdown starts.
        /// </summary>
        public void ApplyFull(object sender, string tableId, bool active, string dealer, RoundState state, string gameId, string gameNo, List<uint>[] cards, uint result, uint duration)
        {
            TableId = tableId;
            Dealer = dealer;
            phase = state;
            GameId = gameId;
            GameNo = gameNo;
            Outcome = GetLowWord(result);
            for (int row = 0; row < Grid.GetLength(0); row++)
            {
                for (int column = 0; column < Grid.GetLength(1); column++)
                {
                    if (row < cards.Length && column < cards[row].Count)
                    {
                        Grid[row, column] = cards[row][column];
                    }
                    else
                    {
                        Grid[row, column] = 0;
                    }
                }
            }
            RemainingTime = duration;
        }

        public void StartRound(object sender, string tableId, string gameId, string gameNo)
        {
            if (TableId != tableId)
            {
                TableId = tableId;
            }
            GameId = gameId;
            GameNo = gameNo;
            phase = RoundState.Value4;
            ClearGrid();
            Snapshot.Clear();
            // Both offsets point one past the current end of Content and of DisplayText: with
            // Content "BPTB", StartOffset is 5 and EndOffset is 4.
            StartOffset = Content.Length + 1;
            EndOffset = DisplayText.Length + 1;
        }

        public void ChangePhase(object sender, string tableId, RoundState state, string gameId, string gameNo, uint duration)
        {
            phase = state;
            if (state == RoundState.Value5)
            {
                // An empty id keeps the value from an earlier notification.
                if (gameId != string.Empty)
                {
                    GameId = gameId;
                }
                if (gameNo != string.Empty)
                {
                    GameNo = gameNo;
                }
                RemainingTime = duration;
            }
        }

        public void SetText(object sender, string tableId, string content)
        {
            Content = content;
            // An empty result string also empties the card grid.
            if (content == string.Empty)
            {
                ClearGrid();
            }
        }

        public void SetRoundResult(object sender, string tableId, string gameId, string gameNo, uint result)
        {
            phase = RoundState.Value11;
            Outcome = GetLowWord(result);
        }

        /// <summary>
        /// Copies element by element into this Snapshot's own Readings array; assigning the struct
        /// would share the sender's array. The source must hold at least three readings.
        /// </summary>
        public void CopyValues(object sender, string tableId, string gameId, Snapshot snapshot)
        {
            Snapshot.Low = snapshot.Low;
            Snapshot.High = snapshot.High;
            for (int i = 0; i < 3; i++)
            {
                Snapshot.Readings[i].Value = snapshot.Readings[i].Value;
                Snapshot.Readings[i].Lower = snapshot.Readings[i].Lower;
                Snapshot.Readings[i].Upper = snapshot.Readings[i].Upper;
            }
        }

        public void SetSecondary(object sender, string tableId, string dealer)
        {
            Dealer = dealer;
        }
    }
}
