/*
 * Spawns strains through StrainManager in timed waves once StartWaves has been called. Initialize
 * turns each level's quantity option into a cap scaled by the board's tile count and trims the
 * caps so their total stays near 230. It sets the first wave's target to a quarter of that total.
 * Every 15000 ms of game time, Update fills levels toward their caps until the live strain count
 * reaches the target, then raises the target by half the tile count plus the wave number, never
 * past the total. StopWaves pauses spawning without resetting the timer or the wave.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.Xna.Framework;

namespace The7Strains
{
    public class WaveManager
    {
        StrainManager strainManager;
        HUD hud;
        GameOptions gameOptions;

        /// <summary>
        /// This is the upper bound on the summed per-level caps.
        /// </summary>
        const int gameStrainLimit = 230;
        int sumOfAllStrainsLimit;
        int numberOfUniqueStrains;
        int currentNumberOfStrains;
        int waveLength;
        int waveTimer;
        int wave;
        int waveStrainLimit;
        /// <summary>
        /// Per-level spawn caps, indexed 0 to 6 for levels one to seven.
        /// </summary>
        int[] maxNumberOfStrains = new int[7];
        bool isActive;
        /// <summary>
        /// Holds the indexes of levels whose option isn't None; the random picks in later waves
        /// draw only from these.
        /// </summary>
        List<int> indexesOfValidStrainLevels = new List<int>();
        Random randomNumber = new Random();

        public WaveManager(StrainManager strainManager, HUD hud, GameOptions gameOptions)
        {
            this.strainManager = strainManager;
            this.hud = hud;
            this.gameOptions = gameOptions;

            Initialize();
        }

        private void Initialize()
        {
            waveLength = 15000;

            if (gameOptions.StrainLevelOne != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(0);
            }
            if (gameOptions.StrainLevelTwo != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(1);
            }
            if (gameOptions.StrainLevelThree != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(2);
            }
            if (gameOptions.StrainLevelFour != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(3);
            }
            if (gameOptions.StrainLevelFive != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(4);
            }
            if (gameOptions.StrainLevelSix != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(5);
            }
            if (gameOptions.StrainLevelSeven != GameQuantity.None)
            {
                numberOfUniqueStrains++;
                indexesOfValidStrainLevels.Add(6);
            }

            // Each cap is the tile count times the quantity factor: with 16 tiles, Tons gives 144
            // and Few gives 16.
            int size = gameOptions.GameBoardNumberOfTiles;

            maxNumberOfStrains[0] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelOne);
            maxNumberOfStrains[1] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelTwo);
            maxNumberOfStrains[2] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelThree);
            maxNumberOfStrains[3] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelFour);
            maxNumberOfStrains[4] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelFive);
            maxNumberOfStrains[5] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelSix);
            maxNumberOfStrains[6] = size * ConvertGameQuantityToInt(gameOptions.StrainLevelSeven);

            sumOfAllStrainsLimit = maxNumberOfStrains.Sum();

            // The excess is shared evenly over the enabled levels. numberOfUniqueStrains can't be
            // zero here, because a total above 230 needs at least one level that isn't None. With
            // the Easy preset and 16 tiles: 144+48+48+16*4 = 304, the excess is 74, and the
            // reduction is 74/7 = 10. The caps become 134, 38, 38, 6, 6, 6, 6, while the total is
            // set to 230.
            if (sumOfAllStrainsLimit > gameStrainLimit)
            {
                int excessStrains = sumOfAllStrainsLimit - gameStrainLimit;

                sumOfAllStrainsLimit = gameStrainLimit;

                int strainReduction = excessStrains / numberOfUniqueStrains;

                for (int i = 0; i < maxNumberOfStrains.Length; i++)
                {
                    if (maxNumberOfStrains[i] > 0)
                    {
                        maxNumberOfStrains[i] -= strainReduction;
                        // A cap pushed below zero is replaced by a quarter of the tile count, and
                        // that amount is added back to the total. With 16 tiles, a cap of 16
                        // reduced by 20 becomes 4, and the total grows by 4.
                        if (maxNumberOfStrains[i] < 0)
                        {
                            maxNumberOfStrains[i] = size / 4;
                            sumOfAllStrainsLimit += (size / 4);
                        }
                    }
                }
            }

            // The first wave aims for a quarter of the total, so a total of 230 gives 57.
            waveStrainLimit = sumOfAllStrainsLimit / 4;
            waveTimer = waveLength;
        }

        public void Update(GameTime gameTime)
        {
            // Nothing spawns until StartWaves sets isActive. A positive total implies at least one
            // enabled level, so the random pick below never draws from an empty list.
            if (isActive && sumOfAllStrainsLimit > 0)
            {
                waveTimer += gameTime.ElapsedGameTime.Milliseconds;

                // StartWaves sets the timer to waveLength, so the first wave spawns on the first
                // active update.
                if (waveTimer >= waveLength)
                {
                    waveTimer = 0;

                    currentNumberOfStrains = strainManager.NumberOfStrains.Sum();

                    // Waves 0 to 3 walk the levels in order and top each one up to its cap divided
                    // by wave+1: the full cap in wave 0, half in wave 1. Lower levels are
                    // therefore filled first, and both breaks stop as soon as the wave target is
                    // reached.
                    if (wave <= 3)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            // j starts at the level's live count, so a level already at or above
                            // this wave's share spawns nothing.
                            for (int j = strainManager.NumberOfStrains[i]; j < maxNumberOfStrains[i] / (wave + 1); j++)
                            {
                                strainManager.StrainFactory((StrainLevel)i, 1, null);
                                currentNumberOfStrains++;

                                if (currentNumberOfStrains >= waveStrainLimit)
                                    break;
                            }

                            if (currentNumberOfStrains >= waveStrainLimit)
                                break;
                        }
                    }
                    else
                    {
                        // Later waves pick random enabled levels and spawn one strain wherever a
                        // level is below its cap. The loop runs until the count passes the target,
                        // or until about 20 picks in a row fail, which ends the wave once every
                        // level is full.
                        int errorCount = 0;
                        while (currentNumberOfStrains <= waveStrainLimit)
                        {
                            int index = indexesOfValidStrainLevels[randomNumber.Next(indexesOfValidStrainLevels.Count)];

                            if (strainManager.NumberOfStrains[index] < maxNumberOfStrains[index])
                            {
                                strainManager.StrainFactory((StrainLevel)index, 1, null);
                                currentNumberOfStrains++;
                                errorCount = 0;
                            }

                            if (errorCount >= 20)
                                break;
                            errorCount++;
                        }
                    }

                    // Raises the target and clamps it to the total: with 16 tiles, after wave 2 it
                    // grows by 8 + 2 = 10.
                    waveStrainLimit += (gameOptions.GameBoardNumberOfTiles / 2 + wave);

                    if (waveStrainLimit >= sumOfAllStrainsLimit)
                        waveStrainLimit = sumOfAllStrainsLimit;

                    wave++;
                }
            }
        }

        /// <summary>
        /// None, and any value not listed, maps to 0.
        /// </summary>
        private int ConvertGameQuantityToInt(GameQuantity gameQuantity)
        {
            if (gameQuantity == GameQuantity.Few)
                return 1;
            else if (gameQuantity == GameQuantity.Average)
                return 3;
            else if (gameQuantity == GameQuantity.Many)
                return 6;
            else if (gameQuantity == GameQuantity.Tons)
                return 9;
            return 0;
        }

        /// <summary>
        /// Restarts from wave 0 with a full timer, so the next Update spawns at once, and resets
        /// the target to a quarter of the total.
        /// </summary>
        public void StartWaves()
        {
            wave = 0;
            waveTimer = waveLength;
            waveStrainLimit = sumOfAllStrainsLimit / 4;
            isActive = true;
        }

        public void StopWaves()
        {
            isActive = false;
        }
    }
}
