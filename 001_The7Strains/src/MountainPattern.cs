using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
namespace The7Strains
{
    /// <summary>
    /// Holds six preset groups of peak offsets, each starting at (0,0). Pattern hands out a copy of
    /// one group picked at random.
    /// </summary>
    public class MountainPattern
    {
        /// <summary>
        /// Random's default seed comes from the clock, so two instances created within the same
        /// tick can produce the same sequence of picks.
        /// </summary>
        private Random randomNumber;

        // A list containing a set of points representing mountains' peaks in vertical line:
        List<Vector2> position = new List<Vector2>();

        // A list containing unlimited number of groups of mountains' peaks:
        List<Vector2[]> patterns = new List<Vector2[]>();

        //constructor
        public MountainPattern()
        {
            randomNumber = new Random();

            // Initialize the starting values:
            InitializePatterns();
        }

        /// <summary>
        /// Every call appends six more groups, because nothing clears 'patterns' first. 'position'
        /// must be empty on entry or its points join the first group.
        /// </summary>
        public void InitializePatterns()
        {
            //FIRST GROUP
            //add new Vector2 value to the 'position' list which containts XY-coordinates:
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(100, 100));
            position.Add(new Vector2(200, 200));

            //add to 'patterns' array:
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();

            //SECOND GROUP
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(100, -100));
            position.Add(new Vector2(200, -200));
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();

            //THIRD GROUP
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(50, 100));
            position.Add(new Vector2(100, 200));
            position.Add(new Vector2(200, 150));
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();

            //FOURTH GROUP
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(-100, 100));
            position.Add(new Vector2(-70, 170));
            position.Add(new Vector2(0, 100));
            position.Add(new Vector2(80, 220));
            position.Add(new Vector2(300, 50));
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();

            //FIFTH GROUP
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(100, 100));
            position.Add(new Vector2(100, -100));
            position.Add(new Vector2(50, -50));
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();

            //SIXTH GROUP
            position.Add(new Vector2(0, 0));
            position.Add(new Vector2(0, 125));
            position.Add(new Vector2(0, 250));
            position.Add(new Vector2(250, 0));
            position.Add(new Vector2(250, 250));
            patterns.Add(position.ToArray());

            //remove position values from previous mountain:
            position.Clear();
        }

        public Vector2[] Pattern
        {
            get
            {
                //get random number from all the mountain groups
                return patterns[randomNumber.Next(patterns.Count)].ToArray();
            }
        }
    }
}
