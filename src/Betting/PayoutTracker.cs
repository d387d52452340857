/*
 * Tracks the one open bet: its label, target, stake and a state that goes from Value0 (cleared) to
 * Value1 when placed, to Value2 or Value6 after ApplyOutcome, and to whatever UpdateState sets.
 * Resolve prices a bet only once UpdateState has put it in Value3, then compares the payout with
 * the amount at risk to give a win, loss or push code and moves it to Value4. Any Resolve call
 * that does not match the open bet clears the tracker.
 */
using GarriTro;
using GarriTro.Config.Rule;

namespace Betting
{
    internal class PayoutTracker
    {
        /// <summary>
        /// Shared by all trackers, so each placed bet gets a new id across sessions; the counter
        /// wraps around after uint.MaxValue.
        /// </summary>
        private static uint nextSequenceId;
        public uint SequenceId;
        public BetState State;
        public string BetLabel = "";
        public int Target;
        public ulong Stake;
        public string Note = "";
        public bool IsAlternate;
        public uint LastResult;
        public ulong Payout;
        public int ResultCode;

        /// <summary>
        /// Amount at risk: 0 in the cleared state. For a side bet (BetModes.IsSideBet) the stake counts once
        /// for each of IsTie, IsPlayerPair and IsBankerPair that is set, so a stake of 100 with two flags gives 200; otherwise it
        /// is the plain stake.
        /// </summary>
        public ulong GetAmountAtRisk()
        {
            if (State == BetState.Value0)
                return 0;
            ulong total = 0;
            if (BetModes.IsSideBet(Target))
            {
                if (BetModes.IsTie(Target))
                    total += Stake;
                if (BetModes.IsPlayerPair(Target))
                    total += Stake;
                if (BetModes.IsBankerPair(Target))
                    total += Stake;
            }
            else
            {
                total = Stake;
            }

            return total;
        }

        public void Reset()
        {
            State = BetState.Value0;
            BetLabel = "";
            Target = 0;
            Stake = 0;
            Note = "";
            IsAlternate = false;
            LastResult = 0U;
            Payout = 0;
            ResultCode = 0;
        }

        public void PlaceBet(string betLabel, int target, ulong stake, bool isAlternate, string note)
        {
            SequenceId = nextSequenceId++;
            State = BetState.Value1;
            BetLabel = betLabel;
            Target = target;
            Stake = stake;
            IsAlternate = isAlternate;
            Note = note;
            LastResult = 0;
            Payout = 0;
            ResultCode = 0;
        }

        /// <summary>
        /// A nonzero result for the open placed bet moves it to Value2 and stores result in Stake;
        /// any other call marks the bet Value6.
        /// </summary>
        public void ApplyOutcome(string betLabel, uint result)
        {
            if (result != 0 && State == BetState.Value1 && BetLabel == betLabel)
            {
                State = BetState.Value2;
                Stake = result;
            }
            else
            {
                State = BetState.Value6;
            }
        }

        /// <summary>
        /// An empty label applies the state to whatever bet is open. A nonzero stake is taken only
        /// with Value3, even when the label did not match.
        /// </summary>
        public void UpdateState(string betLabel, BetState state, ulong stake = 0UL)
        {
            if (betLabel == string.Empty || BetLabel == betLabel)
                State = state;
            if (state == BetState.Value3 && stake != 0)
                Stake = stake;
        }

        /// <summary>
        /// Returns 0 and clears everything unless the label matches and the bet is in Value3.
        /// </summary>
        public int Resolve(string betLabel, uint result)
        {
            // The low word of result is the round's outcome code, compared below with 84 and with
            // the main-bet target.
            int outcome = Session.GetLowWord(result);
            if (betLabel == BetLabel && State == BetState.Value3)
            {
                ulong atRisk = GetAmountAtRisk();
                // Side-bet payouts, stake included as for the main bets: a tie returns 9 times the
                // stake on outcome 84 (8 to 1), and the pairs return 12 times (11 to 1) when
                // Session.HasPlayerPair or Session.HasBankerPair holds. With tie and player pair on a
                // stake of 100 and outcome 84, a payout of 900 against 200 at risk gives 87.
                if (BetModes.IsSideBet(Target))
                {
                    Payout = 0;
                    if (BetModes.IsTie(Target))
                        Payout = Payout + (ulong)(Stake * (outcome == 84 ? 9d : 0d));
                    if (BetModes.IsPlayerPair(Target))
                        Payout = Payout + (ulong)(Stake * (Session.HasPlayerPair(result) ? 12d : 0d));
                    if (BetModes.IsBankerPair(Target))
                        Payout = Payout + (ulong)(Stake * (Session.HasBankerPair(result) ? 12d : 0d));
                }
                else if (Target == outcome)
                {
                    // A correct main bet returns 2 times the stake, or 1.95 times on 66, so 100 on
                    // 66 gives 195.
                    Payout = (ulong)(Stake * (outcome == 66 ? 1.95 : 2d));
                }
                else if (outcome == 84)
                {
                    // A tie outcome on a main bet returns the stake, which equals the amount at
                    // risk and so gives code 84.
                    Payout = Stake;
                }
                else
                {
                    Payout = 0;
                }

                // 84 when the payout equals the amount at risk, 87 above it, 76 below it.
                ResultCode = Payout == atRisk ? 84 : Payout > atRisk ? 87 : 76;
                LastResult = result;
                State = BetState.Value4;
                return ResultCode;
            }

            Reset();
            return 0;
        }
    }
}
