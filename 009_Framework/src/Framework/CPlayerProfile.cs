/*
 * Keeps one player's preferences, best championship and rally finishing positions and points in
 * memory, and stores each of the three as an XML file on a storage device chosen through the
 * Guide. A caller polls StorageDeviceSelectionCompleted until it returns true; only then can
 * SaveData, LoadData and DeleteFile reach the device, because each of them first checks that a
 * device is connected, and the save and load paths also need saving to be enabled. Every file
 * operation opens the title's container, reads or writes one file, closes the stream and disposes
 * the container. Each score update recomputes a weighted total and, for a signed-in player, passes
 * it to the global highscore component.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;

namespace Framework
{
    public class CPlayerProfile
    {
        [Serializable]
        public struct TPreferences
        {
            // volume
            public Int32 mSoundVolume;
            public Int32 mMusicVolume;

            // kph or mph
            public Int32 mSpeedFormat;

            // vibration
            public Boolean mVibration;

            /// <summary>
            /// Used by LoadPreferences whenever no preferences file could be read, so a new profile
            /// starts from these values.
            /// </summary>
            public void SetDefaults()
            {
                mSoundVolume = 10;
                mMusicVolume = 7;
                mSpeedFormat = 0;
                mVibration = true;
            }
        };

        [Serializable]
        public struct TTrophies
        {
            /// <summary>
            /// A value of 0 means no finish has been recorded yet; otherwise a lower number is a
            /// better position, as UpdatePosIfBetter keeps the minimum.
            /// </summary>
            public Int32 mBeginnerChampPos;
            public Int32 mAdvancedChampPos;
            public Int32 mProChampPos;

            public Int32 mBeginnerRallyPos;
            public Int32 mAdvancedRallyPos;
            public Int32 mProRallyPos;
        }

        [Serializable]
        public struct TScores
        {
            /// <summary>
            /// Each field is overwritten by the latest points for its category, not accumulated.
            /// </summary>
            public Int32 mBeginnerChampPoints;
            public Int32 mAdvancedChampPoints;
            public Int32 mProChampPoints;

            public Int32 mBeginnerRallyPoints;
            public Int32 mAdvancedRallyPoints;
            public Int32 mProRallyPoints;

            /// <summary>
            /// Derived only by UpdateHiScores from the six point fields, so it is recomputed after
            /// every points change and after loading.
            /// </summary>
            public Int64 mCurrentScore;
        }

        /// <summary>
        /// Each struct is stored in its own file inside the container opened under mTitleName.
        /// </summary>
        private const string mPreferencesFileName = "Preferences.sav";
        private const string mTrophiesFileName = "Trophies.sav";
        private const string mScoresFileName = "Scores.sav";

        /// <summary>
        /// Null when no gamer is signed in at the given index; several methods then skip device or
        /// leaderboard work.
        /// </summary>
        private SignedInGamer mPlayer;
        private PlayerIndex mIndex;

        private StorageDevice mDevice;
        /// <summary>
        /// Non-null only while a device selection started by StorageDeviceSelectionCompleted is
        /// still pending.
        /// </summary>
        private IAsyncResult mDeviceSelector;

        /// <summary>
        /// Gates SaveData and LoadData; DeleteFile does not check it.
        /// </summary>
        private bool mSavingEnabled;
        private string mTitleName;

        /// <summary>
        /// Structs are held by value, so the getters below hand out copies and changes to them do
        /// not reach the profile.
        /// </summary>
        private TPreferences mPreferences;
        private TTrophies mTrophies;
        private TScores mScores;

        public CPlayerProfile(PlayerIndex index, string titleName)
        {
            // signed in
            mPlayer = Gamer.SignedInGamers[index];

            // no device yet
            mDevice = null;
            mDeviceSelector = null;

            // saving is enabled by default
            mSavingEnabled = true;

            // remember title name
            mTitleName = titleName;

            // remember index
            mIndex = index;

            // Without a gamer, StorageDeviceSelectionCompleted reports true at once and no device
            // is ever chosen, so every save and load returns false.
            if (mPlayer == null)
            {
                // if we have no valid player on xbox, we cannot save
                EnableSaving(false);
            }
        }

        /// <summary>
        /// Meant to be called repeatedly: the first call opens the selector and returns false,
        /// later calls return false until the asynchronous result completes, and the completing
        /// call reads the device, clears the pending result and returns true.
        /// </summary>
        public bool StorageDeviceSelectionCompleted()
        {
            bool result = false;

            if (mPlayer == null)
            {
                // in case we don't have a valid player nothing to do anyway
                result = true;
            }
            else if (mDeviceSelector == null)
            {
                // show selector
                if (!Guide.IsVisible)
                {
                    // If the Guide is already visible or the begin call throws, mDeviceSelector
                    // stays null and the next call tries again.
                    try
                    {
                        mDeviceSelector = Guide.BeginShowStorageDeviceSelector(mIndex, null, null);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if (mDeviceSelector.IsCompleted)
                {
                    // done
                    result = true;

                    mDevice = Guide.EndShowStorageDeviceSelector(mDeviceSelector);

                    // Clearing the pending result means a later call starts a fresh selection
                    // rather than ending the same one twice.
                    mDeviceSelector = null;

                    // Only a device that was actually returned is handed on, so the highscore
                    // component gets its device from here.
                    if (mDevice != null)
                    {
                        // this becomes valid now
                        Highscores.HighscoreComponent.Global.SetStorageDevice(mDevice);
                    }
                }
            }

            return result;
        }

        public bool StorageDeviceSelected()
        {
            return (mDevice != null);
        }

        /// <summary>
        /// A device can be removed after selection, so IsConnected is checked as well as the
        /// reference.
        /// </summary>
        public bool StorageDeviceConnected()
        {
            return (mDevice != null) && (mDevice.IsConnected == true);
        }

        public bool IsSignedIn()
        {
            return (mPlayer != null);
        }

        public PlayerIndex GetIndex()
        {
            return mIndex;
        }

        public string GetPlayerName()
        {
            // On other platforms a fixed name is returned even when no gamer is signed in.
            if (CPlatform.IsXbox())
            {
                if (mPlayer == null)
                {
                    return "";
                }
                else
                {
                    return mPlayer.Gamertag;
                }
            }
            else
            {
                return "PLAYER";
            }
        }

        public void EnableSaving(bool enable)
        {
            mSavingEnabled = enable;
        }

        public bool IsSavingEnabled()
        {
            return mSavingEnabled;
        }

        public bool PurchaseAllowed()
        {
            if (mPlayer == null)
            {
                return false;
            }
            else
            {
                return mPlayer.Privileges.AllowPurchaseContent;
            }
        }

        /// <summary>
        /// Turns any exception into a null return; every caller must check for null and dispose a
        /// container it gets.
        /// </summary>
        private StorageContainer SafeOpenContainer()
        {
            StorageContainer container = null;

            try
            {
                container = mDevice.OpenContainer(mTitleName);
            }
            catch
            {
            }

            return container;
        }

        /// <summary>
        /// Same pattern as SafeOpenContainer: a missing file or an access error yields null instead
        /// of an exception.
        /// </summary>
        private FileStream SafeOpenFile(string path, FileMode mode, FileAccess access)
        {
            FileStream stream = null;

            try
            {
                stream = File.Open(path, mode, access);
            }
            catch
            {
            }

            return stream;
        }

        /// <summary>
        /// Returns true only when serialization finished without an exception; any disabled,
        /// disconnected, unopenable or throwing step yields false.
        /// </summary>
        public bool SaveData<T>(string fileName, T data)
        {
            bool success = false;

            if ((mSavingEnabled == true) && (StorageDeviceConnected() == true))
            {
                // open the save 
                StorageContainer container = SafeOpenContainer();

                if (container != null)
                {
                    // get full path
                    string fullPath = Path.Combine(container.Path, fileName);

                    // create/overwrite the file
                    FileStream stream = SafeOpenFile(fullPath, FileMode.Create, FileAccess.Write);

                    if (stream != null)
                    {
                        // create an XML serializer and tell it to use all the types we need
                        XmlSerializer serializer = new XmlSerializer(typeof(T));

                        // serialize the type into the statistic save file 
                        try
                        {
                            serializer.Serialize(stream, data);
                            success = true;
                        }
                        catch
                        {
                        }

                        // close the stream again
                        stream.Close();
                    }

                    // Disposed after the stream is closed, so the file is complete before the
                    // container is released.
                    container.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// The ref parameter lets the caller pass in a current value that is left untouched on
        /// every failure path.
        /// </summary>
        public bool LoadData<T>(string fileName, ref T data)
        {
            bool success = false;

            if ((mSavingEnabled == true) && (StorageDeviceConnected() == true))
            {
                // open the save 
                StorageContainer container = SafeOpenContainer();

                if (container != null)
                {
                    // get full path
                    string fullPath = Path.Combine(container.Path, fileName);

                    // open the file
                    FileStream stream = SafeOpenFile(fullPath, FileMode.Open, FileAccess.Read);

                    if (stream != null)
                    {
                        // create an XML serializer and tell it to use all the types we need
                        XmlSerializer serializer = new XmlSerializer(typeof(T));

                        // deserialize the type from the save file 
                        try
                        {
                            // If deserialization throws, data keeps the value it had before the
                            // call and the load reports failure.
                            data = (T)serializer.Deserialize(stream);
                            success = true;
                        }
                        catch
                        {
                        }

                        // close the stream again
                        stream.Close();
                    }

                    container.Dispose();
                }
            }

            return success;
        }

        /// <summary>
        /// Unlike the save and load paths this ignores mSavingEnabled, and a missing file is simply
        /// skipped.
        /// </summary>
        public void DeleteFile(string fileName)
        {
            if (StorageDeviceConnected() == true)
            {
                // open the save 
                StorageContainer container = SafeOpenContainer();

                if (container != null)
                {
                    // get full path
                    string fullPath = Path.Combine(container.Path, fileName);

                    // does file exist?
                    if (File.Exists(fullPath) == true)
                    {
                        // delete
                        File.Delete(fullPath);
                    }

                    container.Dispose();
                }
            }
        }

        public TTrophies GetTrophies()
        {
            return mTrophies;
        }

        /// <summary>
        /// Example: current 0 and pos 3 gives 3; current 3 and pos 5 keeps 3; current 3 and pos 1
        /// gives 1. Passing pos 0 stores 0, which reads as no finish again.
        /// </summary>
        private void UpdatePosIfBetter(ref Int32 current, Int32 pos)
        {
            current = ((current == 0) ? (pos) : (CMathUtils.Min(current, pos)));
        }

        /// <summary>
        /// Category 0, 1 and 2 map to beginner, advanced and pro; any other value is ignored.
        /// Nothing is written to disk until SaveTrophies is called.
        /// </summary>
        public void UpdateChampionshipTrophies(int category, int pos)
        {
            switch (category)
            {
                case 0: UpdatePosIfBetter(ref mTrophies.mBeginnerChampPos, pos); break;
                case 1: UpdatePosIfBetter(ref mTrophies.mAdvancedChampPos, pos); break;
                case 2: UpdatePosIfBetter(ref mTrophies.mProChampPos, pos); break;
                default: break;
            }
        }

        public void UpdateRallyTrophies(int category, int pos)
        {
            switch (category)
            {
                case 0: UpdatePosIfBetter(ref mTrophies.mBeginnerRallyPos, pos); break;
                case 1: UpdatePosIfBetter(ref mTrophies.mAdvancedRallyPos, pos); break;
                case 2: UpdatePosIfBetter(ref mTrophies.mProRallyPos, pos); break;
                default: break;
            }
        }

        public bool SaveTrophies()
        {
            return SaveData<TTrophies>(mTrophiesFileName, mTrophies);
        }

        public void LoadTrophies()
        {
            // A failed load is ignored, so mTrophies keeps whatever it held before, zeros for a
            // fresh profile.
            LoadData<TTrophies>(mTrophiesFileName, ref mTrophies);
        }

        public void DeleteTrophies()
        {
            DeleteFile(mTrophiesFileName);
        }

        public TPreferences GetPreferences()
        {
            return mPreferences;
        }

        public void SetPreferences(TPreferences pref)
        {
            mPreferences = pref;
        }

        public bool SavePreferences()
        {
            return SaveData<TPreferences>(mPreferencesFileName, mPreferences);
        }

        public void LoadPreferences()
        {
            // load data
            if (LoadData<TPreferences>(mPreferencesFileName, ref mPreferences) == false)
            {
                // not existing yet, set defaults
                mPreferences.SetDefaults();
            }
        }

        public void DeletePreferences()
        {
            DeleteFile(mPreferencesFileName);
        }

        /// <summary>
        /// Same category mapping as the trophy methods; the points replace the stored value and the
        /// total is refreshed whether or not the category was valid.
        /// </summary>
        public void UpdateChampionshipScores(int category, int points)
        {
            switch (category)
            {
                case 0: { mScores.mBeginnerChampPoints = points; } break;
                case 1: { mScores.mAdvancedChampPoints = points; } break;
                case 2: { mScores.mProChampPoints = points; } break;
                default: break;
            }

            UpdateHiScores();
        }

        public void UpdateRallyScores(int category, int points)
        {
            switch (category)
            {
                case 0: { mScores.mBeginnerRallyPoints = points; } break;
                case 1: { mScores.mAdvancedRallyPoints = points; } break;
                case 2: { mScores.mProRallyPoints = points; } break;
                default: break;
            }

            UpdateHiScores();
        }

        /// <summary>
        /// Weights are 10 for beginner, 20 for advanced and 40 for pro. Example: beginner
        /// championship 50, advanced rally 30 and pro championship 10 give 500 + 600 + 400 = 1500.
        /// </summary>
        private void UpdateHiScores()
        {
            // calc the current global hiscore
            mScores.mCurrentScore = mScores.mBeginnerChampPoints * (10) + mScores.mBeginnerRallyPoints * (10);
            mScores.mCurrentScore += mScores.mAdvancedChampPoints * (20) + mScores.mAdvancedRallyPoints * (20);
            mScores.mCurrentScore += mScores.mProChampPoints * (40) + mScores.mProRallyPoints * (40);

            // Only a signed-in player's score goes to the leaderboard; the local total is kept
            // either way.
            if (mPlayer != null)
            {
                // update in leader board
                Highscores.HighscoreComponent.Global.SetNewScore(mIndex, mScores.mCurrentScore, "");
            }
        }

        public Int64 GetCurrentScore()
        {
            return mScores.mCurrentScore;
        }

        public bool SaveScores()
        {
            return SaveData<TScores>(mScoresFileName, mScores);
        }

        public void LoadScores()
        {
            LoadData<TScores>(mScoresFileName, ref mScores);

            // Runs even when the load failed, so the leaderboard gets the total of whatever points
            // are currently in memory.
            UpdateHiScores();
        }

        public void DeleteScores()
        {
            DeleteFile(mScoresFileName);
        }
    }
}
