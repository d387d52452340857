/*
 * The card half of Session: each dealt card goes into Grid.
 */
namespace Betting
{
    partial class Session
    {
        /// <summary>
        /// The flag picks the row, and the card takes that row's first free column; a full row
        /// keeps its cards.
        /// </summary>
        public void ApplyResult(object sender, string source, string origin, bool flag, uint card)
        {
            int row = flag ? 1 : 0;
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
