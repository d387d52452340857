/*
 * The card half of Session: each dealt card goes into Grid.
 */
namespace Betting
{
    partial class Session
    {
        /// <summary>
        /// A banker's card goes in row 1 and a player's in row 0, in that row's first free column; a
        /// full row keeps its cards.
        /// </summary>
        public void AddCard(object sender, string tableId, string gameId, bool isBanker, uint card)
        {
            int row = isBanker ? 1 : 0;
            for (int column = 0; column < Grid.GetLength(1); column++)
            {
                if (Grid[row, column] == 0)
                {
                    Grid[row, column] = card;
                    gridCount++;
                    return;
                }
            }
        }
    }
}
