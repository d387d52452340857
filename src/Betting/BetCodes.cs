/*
 * The numbered states and kinds the readers, the session and the payout tracker pass around.
 */
namespace Betting;

/// <summary>
/// Which provider page a reader is attached to; Value0 is none.
/// </summary>
internal enum SiteType { Value0, Value1, Value2, Value3 }

/// <summary>
/// A table's round state; Value5 is betting open.
/// </summary>
internal enum RoundState { Value0, Value1, Value2, Value3, Value4, Value5, Value6, Value7, Value8, Value9, Value10, Value11 }

/// <summary>
/// A table's game type; Value1 is baccarat.
/// </summary>
internal enum GameType { Value0, Value1, Value2, Value3 }

/// <summary>
/// A table's status; Value1 open, Value2 closed.
/// </summary>
internal enum TableStatus { Value0, Value1, Value2, Value3 }

/// <summary>
/// The open bet's state in PayoutTracker.
/// </summary>
internal enum BetState { Value0, Value1, Value2, Value3, Value4, Value5, Value6 }

/// <summary>
/// The round stages a rule editor shows.
/// </summary>
internal enum RoundStage { Predicting, Hidden2, ShowProbabilities, Reset, Finished }
