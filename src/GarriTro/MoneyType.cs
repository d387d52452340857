/*
 * The staking progressions that ConstantCommon lists and BetSession applies; None is the
 * unselected value.
 */
namespace GarriTro;

public enum MoneyType
{
    None = 0,
    Martine,
    Cruze,
    Custom,
    MultiMartine,
    RevMartine
}
