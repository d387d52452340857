/*
 * Holds two counters and three readings for the current round, each reading a value with lower and
 * upper bounds; Clear zeroes them in place.
 */
namespace Betting
{
    struct Snapshot
    {
        public struct Reading
        {
            public double Value;
            public uint Lower;
            public uint Upper;
        }
        public Reading[] Readings;
        public uint Low;
        public uint High;

        /// <summary>
        /// default(Snapshot) skips this constructor and leaves Readings null. Copies of a Snapshot
        /// share one array.
        /// </summary>
        public Snapshot()
        {
            Low = 0;
            High = 0;
            Readings = new Reading[3] { new Reading(), new Reading(), new Reading() };
        }

        public void Clear()
        {
            Low = 0;
            High = 0;
            for (int i = 0; i < 3; i++)
            {
                Readings[i].Value = 0;
                Readings[i].Lower = 0;
                Readings[i].Upper = 0;
            }
        }

        /// <summary>
        /// Returns a copy of the Reading struct, so changes made to it don't reach the array.
        /// </summary>
        public Reading FirstReading => Readings[0];
        public Reading SecondReading => Readings[1];
        public Reading ThirdReading => Readings[2];
    }
}
