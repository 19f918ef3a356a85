/*
 * Provides helper calculations for the game: the straight-line distance between two points,
 * loading a music cue from XACT audio files, turning a grid position into a level number, and
 * looking up each level's target time. The grid runs from column X 0–4 and row Y 0–3, which gives
 * levels 1–20. checklevel's result is the input checktargettime expects. Every target time equals
 * the A-grade limit that level.checkscore uses for the same level. Only the audio loader is
 * static, so the other methods need a Calc instance.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Audio;


namespace SimpleGame
{
    class Calc
    {

        //berechnet die Distanz zwischen 2 Vektoren
        public double GetDistance(Vector2 point1, Vector2 point2)
        {
            // The subtraction happens on the float components, and only the difference is widened
            // to double. For (0,0) and (3,4) the differences are 3 and 4, and the result is
            // Math.Sqrt(9 + 16) = 5. Swapping the points gives the same value because the
            // differences are squared.
            double distX = point2.X - point1.X;
            double distY = point2.Y - point1.Y;
            return Math.Sqrt(distX * distX + distY * distY);
        }

        //Musik laden
        public static Cue loadshitonce()
        {

            // The engine is built from the settings file first because both the wave bank and the
            // sound bank constructors take it. The wave bank is not referenced again here, but it
            // supplies the wave data that the sound bank's cues play.
            AudioEngine audioEngine = new AudioEngine("Content\\Audio\\chopsticks.xgs");
            WaveBank waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            SoundBank soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");
            // Get the cues for our music
            Cue music = soundBank.GetCue("music");
            // The cue is returned without being played, so the caller must start it. The engine
            // and banks are held only in these locals.
            return music;


        }
        //wählt automatisch das richtige Level aus
        public int checklevel(float X, float Y)
        {
            // The result stays 0 when X is outside 0–4 or Y is outside 0–3, fractional values
            // included, because every test is an exact equality. Off-grid positions therefore give
            // 0 rather than an exception.
            int finallevel = 0;
            // Each row Y holds five consecutive levels, so the result equals Y * 5 + X + 1. For X
            // = 2 and Y = 1, the second branch is taken and gives 8.
            if (Y == 0)
            {
                if (X == 0)
                {
                    finallevel = 1;
                }
                else if (X == 1)
                {
                    finallevel = 2;
                }
                else if (X == 2)
                {
                    finallevel = 3;
                }
                else if (X == 3)
                {
                    finallevel = 4;
                }
                else if (X == 4)
                {
                    finallevel = 5;
                }
            }
            else if (Y == 1)
            {
                if (X == 0)
                {
                    finallevel = 6;
                }
                else if (X == 1)
                {
                    finallevel = 7;
                }
                else if (X == 2)
                {
                    finallevel = 8;
                }
                else if (X == 3)
                {
                    finallevel = 9;
                }
                else if (X == 4)
                {
                    finallevel = 10;
                }
            }
            else if (Y == 2)
            {
                if (X == 0)
                {
                    finallevel = 11;
                }
                else if (X == 1)
                {
                    finallevel = 12;
                }
                else if (X == 2)
                {
                    finallevel = 13;
                }
                else if (X == 3)
                {
                    finallevel = 14;
                }
                else if (X == 4)
                {
                    finallevel = 15;
                }

            }
            else if (Y == 3)
            {
                if (X == 0)
                {
                    finallevel = 16;
                }
                else if (X == 1)
                {
                    finallevel = 17;
                }
                else if (X == 2)
                {
                    finallevel = 18;
                }
                else if (X == 3)
                {
                    finallevel = 19;
                }
                else if (X == 4)
                {
                    finallevel = 20;
                }
            }
            return finallevel;
        }


        //gibt die vorgegebene Zeit für ein Level an
        public int checktargettime(int level)
        {
            // Any level outside 1–20 returns 0, including the 0 that checklevel produces for an
            // off-grid position.
            int time = 0;
            if (level == 1)
            {
                // Each time in this chain equals the A-grade limit for the same level in
                // level.checkscore. Level 8 from the grid example gets 18 here, and a time below
                // 18 there earns A.
                time = 7;
            }
            else if (level == 2)
            {
                time = 8;
            }
            else if (level == 3)
            {
                time = 5;
            }
            else if (level == 4)
            {
                time = 8;
            }
            else if (level == 5)
            {
                time = 13;
            }
            else if (level == 6)
            {
                time = 10;
            }
            else if (level == 7)
            {
                time = 11;
            }
            else if (level == 8)
            {
                time = 18;
            }
            else if (level == 9)
            {
                time = 15;
            }
            else if (level == 10)
            {
                time = 45;
            }
            else if (level == 11)
            {
                time = 24;
            }
            else if (level == 12)
            {
                time = 7;
            }
            else if (level == 13)
            {
                time = 12;
            }
            else if (level == 14)
            {
                time = 21;
            }
            else if (level == 15)
            {
                time = 21;
            }
            else if (level == 16)
            {
                time = 7;
            }
            else if (level == 17)
            {
                time = 25;
            }
            else if (level == 18)
            {
                time = 15;
            }
            else if (level == 19)
            {
                // Levels 19 and 20 share the largest target time, 60.
                time = 60;
            }
            else if (level == 20)
            {
                time = 60;
            }



            return time;
        }
    }


}
