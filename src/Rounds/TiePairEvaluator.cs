/*
 * Encodes the enabled side bets into one target: tie 1, player pair 2 and banker pair 4, shifted
 * into bits 8 and up, with 67 in the low byte.
 */
using Betting;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal class TiePairEvaluator : RuleEvaluator
    {
        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            TiePairRule rule = GetRule() as TiePairRule;
            if (rule == null)
                return 0;
            int target = 0;
            if (rule.TieEnable)
                target = 1;
            if (rule.PlayerPairEnable)
                target += 2;
            if (rule.BankerPairEnable)
                target += 4;
            if (target != 0)
            {
                // With tie and banker pair enabled, 5 << 8 = 1280, plus 67 gives 1347; with
                // nothing enabled the result stays 0 for no bet.
                target <<= 8;
                target += 67;
            }

            return target;
        }
    }
}
