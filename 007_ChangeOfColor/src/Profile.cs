/*
 * Holds the player's save profile in static state and stores it as XML, either in a local SaveData
 * folder or, when gamer services are used, in a storage container on a device the player picks
 * through the Guide. SaveData carries the settings and a list of per-level PaintingData, each with
 * its per-part PaintingPartData; GetPaintingData and GetPartData find or create those entries.
 * Device selection is asynchronous: CollectStorageDevice opens the selector, and
 * StorageDeviceSelected receives the result and finishes any save that was waiting. If the player
 * refuses, a message box is shown, and closing it reopens the selector. Loading and saving must
 * therefore cope with having no device yet; in that case they start selection and return.
 */
using Microsoft.Xna.Framework.Storage;
using MiveFen;
using System.IO;
using System.Xml.Serialization;
using System;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace ChangeOfColor
{
    /// <summary>
    /// Root of the save file; its fields are public so that XmlSerializer writes and reads them.
    /// </summary>
    public struct SaveData
    {
        public string Name;

        public bool TutorialFinished;

        public float ScreenScale;
        public float MusicVolume;
        public float SoundVolume;

        public List<PaintingData> Paintings;

        /// <summary>
        /// Defaults for a fresh profile: no name, tutorial not done, screen scale and music at 0.8,
        /// sound at 0.65, and an empty painting list. A SaveData made with new instead has a null
        /// Paintings list, which the getters below replace lazily.
        /// </summary>
        public void Init()
        {
            Name = string.Empty;

            TutorialFinished = false;

            ScreenScale = 0.8f;
            MusicVolume = 0.8f;
            SoundVolume = 0.65f;

            Paintings = new List<PaintingData>();
        }
    }

    /// <summary>
    /// Progress for one level, looked up by LevelIndex; PartData holds one entry per part.
    /// </summary>
    public struct PaintingData
    {
        public int LevelIndex;
        public float Completion;

        public List<PaintingPartData> PartData;

        public void Init()
        {
            LevelIndex = 0;
            Completion = 0.0f;

            PartData = new List<PaintingPartData>();
        }
       
    }

    /// <summary>
    /// Progress for one part of a level. LevelCleared sets Completion to 1, 2 or 3 from the color
    /// limits; CompletionTime starts at -1.
    /// </summary>
    public struct PaintingPartData
    {
        public int PartIndex;
        public int Completion;
        public float CompletionTime;
        
        public float RedLimit;
        public float GreenLimit;
        public float BlueLimt;
        public float BlackLimit;

        /// <summary>
        /// For one specific profile name the part starts fully completed through CheaterInit; any
        /// other name gets the zeroed defaults.
        /// </summary>
        public void init()
        {
            if (Profile.Data.Name == "QuietHeron")
            {
                CheaterInit();
                return;
            }

            PartIndex = 0;
            Completion = 0;
            CompletionTime = -1;

            RedLimit = 0.0f;
            GreenLimit = 0.0f;
            BlueLimt = 0.0f;
            BlackLimit = 0.0f;
        }

        /// <summary>
        /// Completion 3 with every color limit at 1.0 matches what LevelCleared records for a fully
        /// colored level.
        /// </summary>
        public void CheaterInit()
        {
            PartIndex = 0;
            Completion = 3;
            CompletionTime = 0;

            RedLimit = 1.0f;
            GreenLimit = 1.0f;
            BlueLimt = 1.0f;
            BlackLimit = 1.0f;
        }
    }

    public static class Profile
    {
        /// <summary>
        /// Returns whether we are logged in
        /// </summary>
        public static bool LoggedIn
        {
            // Set by a successful load or by CreateNewProfile, and cleared by LogOutProfile.
            get { return m_loggedIn; }
        }

        private static int m_currentLevelIndex = 0;
        private static int m_currentLevelPartIndex = 0;
        private static bool m_showWelcome = false;

        private static SaveData m_data = new SaveData();

        /// <summary>
        /// Null until the player picks a device in the Guide selector. It is also reset whenever
        /// the device is found disconnected or an access to it fails.
        /// </summary>
        private static StorageDevice m_storageDevice = null;
        /// <summary>
        /// While true, CollectStorageDevice does not open the selector.
        /// </summary>
        private static bool m_disableCollectingOfDevice = false;
        /// <summary>
        /// Marks a save that was put off until a device is chosen; StorageDeviceSelected performs
        /// it.
        /// </summary>
        private static bool m_wasSaving = false;
        /// <summary>
        /// Set when the player closed the selector without a usable device; LevelCleared skips
        /// saving while it is true.
        /// </summary>
        private static bool m_didNotPickDevice = false;
        private static bool m_loggedIn = false;


        /// <summary>
        /// False while a selector call is pending or the "pick a device" box is open, so the
        /// selector is not opened twice at once.
        /// </summary>
        private static bool m_allowGuideCall = true;
        #region PROPERTIES

        public static int CurrentLevelIndex
        {
            get { return m_currentLevelIndex; }
            set { m_currentLevelIndex = value; }
        }
        public static int CurrentLevelPartIndex
        {
            get { return m_currentLevelPartIndex; }
            set { m_currentLevelPartIndex = value; }
        }
        /// <summary>
        /// SaveData is a struct, so this returns a copy; changes made to the copy do not reach the
        /// stored profile.
        /// </summary>
        public static SaveData Data
        {
            get { return m_data; }
        }
        public static bool ShowWelcome
        {
            get { return m_showWelcome; }
            set { m_showWelcome = value; }
        }
        public static bool DisableCollectingOfDevice
        {
            get { return m_disableCollectingOfDevice; }
            set { m_disableCollectingOfDevice = value; }
        }
        /// <summary>
        /// Only checks that a device was picked, not that it is still connected.
        /// </summary>
        public static bool StorageCollected
        {
            get
            {
                if (m_storageDevice != null)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        public static void Init()
        {
            m_data.Init();
        }
        public static void NullStorageDevice()
        {
            m_storageDevice = null;
        }

        /// <summary>
        /// Returns to the logged-out state. The new SaveData is not initialised, so its Paintings
        /// list stays null until a getter creates it.
        /// </summary>
        public static void LogOutProfile()
        {
            m_loggedIn = false;

            m_storageDevice = null;
            ((ChangeOfColor_Game)ManagerManager.GameManager).ActiveGameIndexSet = false;

            m_data = new SaveData();

            m_didNotPickDevice = false;
            m_wasSaving = false;

            m_disableCollectingOfDevice = false;
        }

        /// <summary>
        /// Records a cleared level and then saves. A tutorial only sets TutorialFinished; any other
        /// level updates the part entry at the current level and part indexes.
        /// </summary>
        public static void LevelCleared(LevelScene scene)
        {
            if (scene is TutorialScene)
            {
                m_data.TutorialFinished = true;
            }
            else
            {
                // Setup level data
                PaintingPartData data = GetPartData(m_currentLevelIndex, m_currentLevelPartIndex);

                // The black limit is updated every time; the other colors change only when the
                // scene's ProgressionCounter exceeds the stored completion.
                data.BlackLimit = scene.Background.Black;

                if (data.Completion < scene.ProgressionCounter)
                {
                    data.RedLimit = scene.Background.Red;
                    data.GreenLimit = scene.Background.Green;
                    data.BlueLimt = scene.Background.Blue;

                    // Exact color sums map to a grade. Red and green at 1 with blue at 0 sum to 2
                    // and give Completion 1; a single color at 1 sums to 1 and gives 2; all three
                    // sum to 3 and give 3. Any other sum leaves Completion as it was.
                    float colorSum = data.RedLimit + data.BlueLimt + data.GreenLimit;

                    if (colorSum == 2) data.Completion = 1; // level is one of the primary colors
                    else if (colorSum == 1) data.Completion = 2; // level is secondary color
                    else if (colorSum == 3) data.Completion = 3; // the whole level is colored
                }

                // Write back into the entry whose level and part indexes match.
                for (int i = 0; i < m_data.Paintings.Count; i++)
                {
                    if (m_data.Paintings[i].LevelIndex != m_currentLevelIndex) continue;
                    List<PaintingPartData> parts = m_data.Paintings[i].PartData;
                    for (int j = 0; j < parts.Count; j++)
                    {
                        // The PartData list is one object shared by the painting copy and the
                        // stored entry, so replacing an element here updates the profile itself.
                        // This write-back is needed because GetPartData returned a copy.
                        if (parts[j].PartIndex == m_currentLevelPartIndex) parts[j] = data;
                    }
                }
            }

            // While the player has refused a storage device, progress is kept in memory only.
            if (!m_didNotPickDevice)
            {
                SaveProfile();
            }
        }

        #region DATA GETTERS
        /// <summary>
        /// Finds a level's painting by index. If none exists, a new one is initialised, given the
        /// index, stored and returned. The result is a copy of the stored struct, but its PartData
        /// list is the same object.
        /// </summary>
        public static PaintingData GetPaintingData(int levelIndex)
        {
            // Covers a profile built with new SaveData() rather than Init, such as after
            // LogOutProfile.
            if (m_data.Paintings == null)
            {
                m_data.Paintings = new List<PaintingData>();
            }

            PaintingData returnData = new PaintingData();
            bool find = false;
            for (int i = 0; i < m_data.Paintings.Count; i++)
            {
                if (m_data.Paintings[i].LevelIndex == levelIndex)
                {
                    returnData = m_data.Paintings[i];
                    find = true;
                    break;
                }
            }
            if (find == false)
            {
                returnData = new PaintingData();
                returnData.Init();
                returnData.LevelIndex = levelIndex;

                m_data.Paintings.Add(returnData);

                return returnData;
            }
            else
            {
                return returnData;
            }
        }
        /// <summary>
        /// Does the same painting lookup as GetPaintingData, then searches that painting's parts by
        /// PartIndex. A missing painting or part is created with init and appended before it is
        /// returned.
        /// </summary>
        public static PaintingPartData GetPartData(int levelIndex, int partIndex)
        {
            if (m_data.Paintings == null)
            {
                m_data.Paintings = new List<PaintingData>();
            }

            PaintingData returnData = new PaintingData();
            bool find = false;
            for (int i = 0; i < m_data.Paintings.Count; i++)
            {
                if (m_data.Paintings[i].LevelIndex == levelIndex)
                {
                    returnData = m_data.Paintings[i];
                    find = true;
                    break;
                }
            }


            if (find == false)
            {
                returnData = new PaintingData();
                returnData.Init();
                returnData.LevelIndex = levelIndex;

                // The struct is copied into the list here, but both copies point to one PartData
                // list, so the part added below still lands in the stored painting.
                m_data.Paintings.Add(returnData);

                PaintingPartData dat = new PaintingPartData();
                dat.init();
                dat.PartIndex = partIndex;

                returnData.PartData.Add(dat);

                return dat;
            }

            //// Part data
            // Get data
            PaintingPartData returnPartData = new PaintingPartData();
            find = false;



            // The first part with a matching index wins; later duplicates are never returned by
            // this method.
            for (int i = 0; i < returnData.PartData.Count; i++)
            {
                if (returnData.PartData[i].PartIndex == partIndex)
                {
                    returnPartData = returnData.PartData[i];
                    find = true;
                    break;
                }
            }
            // A missing part is appended to the shared list, so the next call finds it. The caller
            // still gets a copy and must write its changes back, as LevelCleared does.
            if (!find)
            {
                returnPartData.init();
                returnPartData.PartIndex = partIndex;

                // Set data
                returnData.PartData.Add(returnPartData);

                return returnPartData;
            }

            return returnPartData;
        }
        #endregion

        #region LOADING AND SAVING

        /// <summary>
        /// With gamer services, the saved names are appended to the given list, and false means no
        /// device was ready, which starts device selection. Otherwise the list is replaced by the
        /// names found on disk, and the result is true.
        /// </summary>
        public static bool GetSavedProfileNames(ref List<string> profiles)
        {
            if (ManagerManager.UsesGamerServices)
            {
                if (CollectProfilesFromContainer(ref profiles))
                {
                    return true;
                }
                return false;
            }
            else
            {
                profiles = CollectProfilesFromHardDrive();
                return true;
            }
        }
        #region GAMERSERVICES
        /// <summary>
        /// Lists the .sav files under SaveData inside the game's storage container, creating the
        /// folder first if needed.
        /// </summary>
        private static bool CollectProfilesFromContainer(ref List<string> profiles)
        {
            try
            {

                // No usable device yet: selection is started and false tells the caller to try
                // again later.
                if (m_storageDevice == null || !m_storageDevice.IsConnected)
                {
                    CollectStorageDevice();
                    return false;
                }

                string saveData = "SaveData";
                // Open a storage container.
                StorageContainer container = m_storageDevice.OpenContainer("Change of Color SaveData");

                // extract containerdirectory
                string fileDirectory = Path.Combine(container.Path, saveData);


                // Check to see whether the save exists.
                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }

                // find the files in directory
                DirectoryInfo info = new DirectoryInfo(fileDirectory);
                FileInfo[] fileInfoArray = info.GetFiles();

                // convert to filenames
                foreach (FileInfo finfo in fileInfoArray)
                {
                    // The profile name is the file name with ".sav" removed.
                    profiles.Add(finfo.Name.Replace(".sav", ""));
                }

                container.Dispose();
                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log(e.Message);

                // Dropping the device makes the next call ask for one again.
                m_storageDevice = null;

                return false;
            }
        }
        #endregion
        #region HARDDRIVE
        /// <summary>
        /// Does the same listing against a SaveData folder relative to the working directory.
        /// </summary>
        private static List<string> CollectProfilesFromHardDrive()
        {
            List<string> profiles = new List<string>();

            string saveData = "SaveData";

            // Check to see whether the save exists.
            if (!Directory.Exists(saveData))
            {
                // If not, create the directory.
                Directory.CreateDirectory(saveData);
            }

            DirectoryInfo info = new DirectoryInfo(saveData);
            FileInfo[] fileInfoArray = info.GetFiles();

            // convert to filenames
            foreach (FileInfo finfo in fileInfoArray)
            {
                profiles.Add(finfo.Name.Replace(".sav", ""));
            }

            return profiles;
        }
        #endregion
        /// <summary>
        /// Starts a profile with default settings under the given name, logs in, applies the
        /// settings to the game and saves. The result is the save's result.
        /// </summary>
        public static bool CreateNewProfile(string name)
        {
            m_data = new SaveData();
            m_data.Init();

            m_data.Name = name;
            m_loggedIn = true;

            SetupSettings();

            return SaveProfile();
        }

        /// <summary>
        /// Loads into m_data from the container or the local folder, depending on whether gamer
        /// services are used.
        /// </summary>
        public static bool LoadProfile(string profilename)
        {
            if (ManagerManager.UsesGamerServices)
            {
                return LoadProfileFromContainer(profilename);
            }
            else
            {
                return LoadProfileFromHardDrive(profilename);
            }
        }
        #region HARD DRIVE
        public static bool LoadProfileFromHardDrive(string profilename)
        {
            try
            {

                string saveData = "SaveData";

                if (!Directory.Exists(saveData))
                {
                    Directory.CreateDirectory(saveData);
                }


                // A profile is stored as SaveData/<name>.sav.
                string file = Path.Combine(saveData, profilename);
                file += ".sav";


                // Throwing here sends a missing file down the same recovery path as a failed read.
                if (!File.Exists(file))
                {
                    throw new System.Exception("No such file");
                }



                FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read);

                XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                m_data = (SaveData)serializer.Deserialize(stream);

                // Close the writer
                stream.Close();

                SetupSettings();

                m_loggedIn = true;

                ManagerManager.LogManager.Log("Profile data succefully loaded at: " + file);

                return true;
            }
            catch (Exception e)
            {
                // On any failure the profile falls back to defaults carrying the requested name,
                // without logging in.
                ManagerManager.LogManager.Log("Loading of save file failed, reverting to empty save data");

                ManagerManager.LogManager.Log(e.Message);

                m_data = new SaveData();
                m_data.Init();

                m_data.Name = profilename;
                return false;
            }
        }
        #endregion
        #region GAMER SERVICES
        public static bool LoadProfileFromContainer(string profilename)
        {
            // Without a connected device, selection is started and false is returned; the load has
            // to be retried once a device has been chosen.
            if (m_storageDevice == null || !m_storageDevice.IsConnected)
            {
                m_storageDevice = null;
                CollectStorageDevice();
                return false;
            }
            try
            {
                // Get the path of the save game.
                string filename = Path.Combine("SaveData", profilename + ".sav");

                // Open a storage container.
                StorageContainer container = m_storageDevice.OpenContainer("Change of Color SaveData");
                string file = Path.Combine(container.Path, filename);
                
                if (!File.Exists(file))
                {
                    throw new System.Exception("No such file");
                }

                // Read the data from the file.
                FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read);

                XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                m_data = (SaveData)serializer.Deserialize(stream);

                // Close the writer
                stream.Close();

                container.Dispose();

                SetupSettings();

                m_loggedIn = true;

                ManagerManager.LogManager.Log("Profile data succefully loaded from: " + file);

                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Loading of save file failed, reverting to empty save data");

                ManagerManager.LogManager.Log(e.Message);

                // Besides resetting to defaults, this path tells the player through a modal
                // message box.
                List<string> lines = new List<string>();
                List<string> anims = new List<string>();

                lines.Add("Data corrupted. Reverting to empty savefile.");
                anims.Add("ANGRY");

                TutorialMessageBox box = new TutorialMessageBox(lines, anims);
                box.CallSceneReEnterFunction = true;

                ((SceneHandler)ManagerManager.GameManager.SceneHandler).AddModalNode(box);

                m_data = new SaveData();
                m_data.Init();

                m_data.Name = profilename;
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Pushes the profile's screen scale and volumes into the running game; it is called after
        /// each successful load and on profile creation.
        /// </summary>
        private static void SetupSettings()
        {
            ((ChangeOfColor_Game)ManagerManager.GameManager).ScreenPostProcess.Scale = m_data.ScreenScale;

            ((ChangeOfColor_Game)ManagerManager.GameManager).MusicVolume.SetVolume(m_data.MusicVolume);
            ((ChangeOfColor_Game)ManagerManager.GameManager).SoundVolume.SetVolume(m_data.SoundVolume);
        }

        /// <summary>
        /// Stores the new settings and saves at once. It does not call SetupSettings, so the
        /// settings are not applied to the game here.
        /// </summary>
        public static void SaveSettings(float screenScale, float mVolume, float sVolume)
        {
            m_data.ScreenScale = screenScale;
            m_data.MusicVolume = mVolume;
            m_data.SoundVolume = sVolume;

            SaveProfile();
        }

        /// <summary>
        /// Sends the save to the container or the local folder, depending on whether gamer services
        /// are used.
        /// </summary>
        public static bool SaveProfile()
        {
            if (ManagerManager.UsesGamerServices)
            {
                return SaveToContainer();
            }
            else
            {
                return SaveToHardDrive();
            }
        }
        #region HARD DRIVE
        private static bool SaveToHardDrive()
        {
            try
            {
                string saveData = "SaveData";

                if (!Directory.Exists(saveData))
                {
                    Directory.CreateDirectory(saveData);
                }

                // A profile with no name is saved as GUEST.
                if (string.IsNullOrEmpty(m_data.Name))
                {
                    m_data.Name = "GUEST";
                }

                string file = Path.Combine(saveData, m_data.Name + ".sav");


                // Open the file, creating or overwriting it.
                FileStream stream = File.Open(file, FileMode.Create, FileAccess.ReadWrite);

                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                serializer.Serialize(stream, m_data);

                // Close the writer
                stream.Close();

                ManagerManager.LogManager.Log("Save data succefully saved");

                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Save to hard drive failed!");

                ManagerManager.LogManager.Log(e.Message);


                return false;
            }
        }
        #endregion

        #region GAMER SERVICES
        private static bool SaveToContainer()
        {
            try
            {
                // No device yet: selection starts, the save is marked pending, and true is
                // returned although nothing was written. StorageDeviceSelected performs the save
                // once a device arrives. m_wasSaving is set after CollectStorageDevice because
                // that method does nothing while it is true.
                if (m_storageDevice == null || !m_storageDevice.IsConnected)
                {
                    m_storageDevice = null;
                    CollectStorageDevice();
                    m_wasSaving = true;

                    ManagerManager.LogManager.Log("Collecting storage container");
                    return true;
                }

                if (string.IsNullOrEmpty(m_data.Name))
                {
                    m_data.Name = "GUEST";
                }

                // save
                string filename = Path.Combine("SaveData", m_data.Name + ".sav");



                StorageContainer container = m_storageDevice.OpenContainer("Change of Color SaveData");
                string file = Path.Combine(container.Path, filename);


                // Open the file, creating it if necessary.
                FileStream stream = File.Create(file);

                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                serializer.Serialize(stream, m_data);

                // Close the writer
                stream.Close();

                container.Dispose();

                ManagerManager.LogManager.Log("Save data  succefully saved");
                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Save failed");
                ManagerManager.LogManager.Log(e.Message);

                return false;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Opens the Guide's device selector only when collection is allowed, the Guide is closed,
        /// no device is held, no save is pending and no selector call is outstanding.
        /// </summary>
        public static void CollectStorageDevice()
        {
            if (!m_disableCollectingOfDevice && !Guide.IsVisible && m_storageDevice == null && !m_wasSaving && m_allowGuideCall)
            {
                Guide.BeginShowStorageDeviceSelector(StorageDeviceSelected, null);
                m_allowGuideCall = false;
            }
        }

        /// <summary>
        /// Callback for the selector. A refusal or a disconnected device clears the pending save,
        /// marks the device as not picked and shows a message, and the selector stays blocked until
        /// that box closes. On success, any pending save is written.
        /// </summary>
        public static void StorageDeviceSelected(IAsyncResult result)
        {
            m_storageDevice = Guide.EndShowStorageDeviceSelector(result);

            m_allowGuideCall = true;

            if (m_storageDevice == null || !m_storageDevice.IsConnected)
            {
                m_wasSaving = false;
                m_disableCollectingOfDevice = false;
                m_didNotPickDevice = true;

                m_allowGuideCall = false;

                List<string> lines = new List<string>();
                List<string> anims = new List<string>();

                lines.Add("You need to pick a storage device!");
                anims.Add("ANGRY");

                TutorialMessageBox box = new TutorialMessageBox(lines, anims);
                box.CallSceneReEnterFunction = true;

                ((SceneHandler)ManagerManager.GameManager.SceneHandler).AddModalNode(box);
                // Closing the box lifts the block and opens the selector again.
                box.Closed += new EventHandler(box_Closed);
                return;
            }

            m_didNotPickDevice = false;

            if (m_wasSaving)
            {
                SaveToContainer();
                m_wasSaving = false;
            }
        }

        /// <summary>
        /// Re-allows the Guide and asks for a device again, so the player is prompted once more.
        /// </summary>
        public static void box_Closed(object sender, EventArgs e)
        {
            m_allowGuideCall = true;

            CollectStorageDevice();
        }
    }
}
