/*
 * Holds one player's per-round results in parallel lists, one entry per round, and turns them into
 * match totals. It gives the summed score, the summed squashes, hit accuracy as a whole
 * percentage, and a placing label derived from the average order in which the player was infected.
 * ResetStats empties every list for a new match but keeps Player and NumberOfPlayers.
 */
using System.Collections.Generic;
using System;

namespace The7Strains
{
    public class Stats
    {
        public PlayerGameAsset Player;
        public int NumberOfPlayers;
        
        public List<int> StatsScore = new List<int>();
        public List<int> StatsNumberOfThrows = new List<int>();
        public List<int> StatsNumberOfStrainsHit = new List<int>();
        public List<int> StatsNumberOfStrainsSquashed = new List<int>();
        /// <summary>
        /// Holds the player's infection order in each round where they were infected; when
        /// averaging, rounds with no entry count as 5.
        /// </summary>
        public List<int> StatsInfectedOrder = new List<int>();

        public int TotalScore()
        {
            int statsScore = 0;

            for (int i = 0; i < StatsScore.Count; i++)
            {
                statsScore += StatsScore[i];
            }

            return statsScore;
        }

        public int TotalAccuracy()
        {
            int statsNumberOfStrainsHit = 0;

            for (int i = 0; i < StatsNumberOfStrainsHit.Count; i++)
            {
                statsNumberOfStrainsHit += StatsNumberOfStrainsHit[i];
            }

            int statsNumberOfThrows = 0;

            for (int i = 0; i < StatsNumberOfThrows.Count; i++)
            {
                statsNumberOfThrows += StatsNumberOfThrows[i];
            }

            if (statsNumberOfThrows == 0)
                return 0;

            // The result is truncated toward zero: 7 hits from 20 throws gives 35, and 2 from 3
            // gives 66. Zero throws returns 0 instead of dividing.
            return (int)((float)statsNumberOfStrainsHit / statsNumberOfThrows * 100.0f);
        }

        public int TotalStrainsSquashed()
        {
            int statsNumberOfStrainsSquashed = 0;

            for (int i = 0; i < StatsNumberOfStrainsSquashed.Count; i++)
            {
                statsNumberOfStrainsSquashed += StatsNumberOfStrainsSquashed[i];
            }

            return statsNumberOfStrainsSquashed;
        }

        /// <summary>
        /// Returns a placing label, not a time. Infection orders, plus 5 for each round without
        /// one, are averaged over StatsScore.Count rounds. Orders 2 and 3 over three rounds give
        /// (2+3+5)/3 = 3.33, which rounds to 3 and gives "Third" with four players. Math.Round
        /// rounds halves to even, so 2.5 becomes 2.
        /// </summary>
        public string AverageTimeInfected()
        {
            int averageTimeInfectedTemp = 0;

            for (int i = 0; i < StatsInfectedOrder.Count; i++)
            {
                averageTimeInfectedTemp += StatsInfectedOrder[i];
            }

            averageTimeInfectedTemp += 5 * (StatsScore.Count - StatsInfectedOrder.Count);

            float temp = ((float)averageTimeInfectedTemp / StatsScore.Count);
            // An average that rounds to 5, as when no round has an infection order, gives "NA" for
            // any player count.
            if (Math.Round(temp, 0) == 5)
                return "NA";

            // With two players, every rounded value of 2 or more is "Second". With three players,
            // a rounded 0 falls through to the general checks below and ends as "NA".
            if (NumberOfPlayers == 2)
            {
                if (Math.Round(temp, 0) >= 2)
                    return "Second";
                else
                    return "First";
            }

            if (NumberOfPlayers == 3)
            {
                if (Math.Round(temp, 0) >= 3)
                    return "Third";
                if (Math.Round(temp, 0) == 2)
                    return "Second";
                if (Math.Round(temp, 0) == 1)
                    return "First";
            }

            if (Math.Round(temp, 0) == 4)
                return "Fourth";
            if (Math.Round(temp, 0) == 3)
                return "Third";
            if (Math.Round(temp, 0) == 2)
                return "Second";
            if (Math.Round(temp, 0) == 1)
                return "First";

            return "NA";
        }

        public void ResetStats()
        {
            StatsScore.Clear();
            StatsNumberOfThrows.Clear();
            StatsNumberOfStrainsHit.Clear();
            StatsNumberOfStrainsSquashed.Clear();
            StatsInfectedOrder.Clear();
        }
    }
}
