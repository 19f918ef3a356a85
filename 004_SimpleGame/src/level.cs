/*
 * Turns the time taken on a level into a letter grade. Each level from 1 to 20 has two limits: a
 * time below the first gives "A", a time below the second gives "B", and anything else gives "C".
 * The first limit equals the target time that Calc.checktargettime returns for the same level, so
 * a time exactly on target already drops to "B". Level numbers outside 1–20 match no branch and
 * produce an empty string instead of a grade.
 */
namespace SimpleGame
{
    public class level
    {
        
        //gibt das Punktesystem für die Level an
        public string checkscore(int time, int level)
        {
            // The score stays empty for level numbers the chain below does not cover, such as 0
            // from an off-grid checklevel result or 21, so callers must handle an empty grade.
            string score = "";
            if (level == 1)
            {
                // Both comparisons are strict. For level 1, a time of 6 gives A, 7 gives B, 14
                // gives B and 15 gives C. Negative times also fall into A.
                if (time < 7)
                {
                    score = "A";
                }
                else if (time < 15)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 2)
            {
                // For level 2, the B range covers times 8 to 15 inclusive, and 16 or more gives C.
                if (time < 8)
                {
                    score = "A";
                }
                else if (time < 16)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }

            }
            else if (level == 3)
            {
                // Level 3 has the lowest A limit in the table, 5, and B covers only times 5 to 9.
                if (time < 5)
                {
                    score = "A";
                }
                else if (time < 10)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 4)
            {
                // Level 4 has the narrowest B band of all twenty levels, only the four times 8 to
                // 11.
                if (time < 8)
                {
                    score = "A";
                }
                else if (time < 12)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 5)
            {
                if (time < 13)
                {
                    score = "A";
                }
                else if (time < 20)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 6)
            {
                if (time < 10)
                {
                    score = "A";
                }
                else if (time < 18)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 7)
            {
                if (time < 11)
                {
                    score = "A";
                }
                else if (time < 19)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 8)
            {
                if (time < 18)
                {
                    score = "A";
                }
                else if (time < 25)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 9)
            {
                if (time < 15)
                {
                    score = "A";
                }
                else if (time < 25)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 10)
            {
                // Level 10 allows B up to 59, a band of fifteen values above its A limit of 45.
                if (time < 45)
                {
                    score = "A";
                }
                else if (time < 60)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 11)
            {
                // Among levels 1–18, level 11 has the widest B band, from 24 to 69, so C starts
                // only at 70.
                if (time < 24)
                {
                    score = "A";
                }
                else if (time < 70)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 12)
            {
                // Levels 12 and 16 reuse level 1's limits of 7 and 15.
                if (time < 7)
                {
                    score = "A";
                }
                else if (time < 15)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 13)
            {
                if (time < 12)
                {
                    score = "A";
                }
                else if (time < 20)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 14)
            {
                // Levels 14 and 15 share the limits 21 and 30, so the same time grades identically
                // on both.
                if (time < 21)
                {
                    score = "A";
                }
                else if (time < 30)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 15)
            {
                if (time < 21)
                {
                    score = "A";
                }
                else if (time < 30)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 16)
            {
                if (time < 7)
                {
                    score = "A";
                }
                else if (time < 15)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 17)
            {
                // Level 17 has a B band from 25 to 39, fifteen values wide, matching level 10.
                if (time < 25)
                {
                    score = "A";
                }
                else if (time < 40)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 18)
            {
                if (time < 15)
                {
                    score = "A";
                }
                else if (time < 25)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 19)
            {
                // Levels 19 and 20 have the largest limits, with A under 60 and B under 120, so a
                // time of 119 still earns B.
                if (time < 60)
                {
                    score = "A";
                }
                else if (time < 120)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            else if (level == 20)
            {
                if (time < 60)
                {
                    score = "A";
                }
                else if (time < 120)
                {
                    score = "B";
                }
                else
                {
                    score = "C";
                }
            }
            // Returns "A", "B", "C", or the empty string for a level without limits. The grade is
            // computed fresh on each call and is not stored.
            return score;
        }
       

    }
}
