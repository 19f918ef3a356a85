// Stand-in for XNA's Microsoft.Xna.Framework.Storage (the Xbox storage devices), which
// MonoGame does not have. There is one device, always connected: the user's data folder
// ($XDG_DATA_HOME, else ~/.local/share). A container is the folder
// <data>/Games/<title>/<container name>, where the title is the program's assembly name.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal static readonly StorageDevice Default = new StorageDevice();

        StorageDevice()
        {
        }

        /// <summary>The folder that holds this title's containers.</summary>
        internal static string TitleFolder
        {
            get
            {
                string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(data))
                    data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
                Assembly entry = Assembly.GetEntryAssembly();
                string title = entry != null ? entry.GetName().Name : "Game";
                return Path.Combine(data, "Games", title);
            }
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>The bytes free on the drive that holds the data folder.</summary>
        public long FreeSpace
        {
            get
            {
                Directory.CreateDirectory(TitleFolder);
                return new DriveInfo(Path.GetFullPath(TitleFolder)).AvailableFreeSpace;
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(OpenContainer(displayName), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string name)
        {
            Path = System.IO.Path.Combine(StorageDevice.TitleFolder, name);
            Directory.CreateDirectory(Path);
        }

        /// <summary>The program's own folder, where its read-only files are.</summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>The container's folder.</summary>
        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
