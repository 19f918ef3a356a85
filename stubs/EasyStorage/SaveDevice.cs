// A plain stand-in for the EasyStorage save library (no registry serves it), written from the
// calls that 004_SimpleGame makes: see README.md (stubs). A save device is a game component that
// chooses a storage device when asked (through the Guide's device selector, which stubs/Xna
// answers at once) and then reads and writes files in its containers: real files under the
// user's data folder (see stubs/Xna StorageDevice).
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace EasyStorage
{
    /// <summary>What the device does after a cancelled selector or a removed device.</summary>
    public enum SaveDeviceEventResponse
    {
        /// <summary>Nothing: the device stays without storage until asked again.</summary>
        Nothing,
        /// <summary>The selector is shown again.</summary>
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    /// <summary>A device whose writes run in the background.</summary>
    public interface IAsyncSaveDevice
    {
        /// <summary>True once a storage device is chosen and connected.</summary>
        bool IsReady { get; }

        /// <summary>The action writes the file's bytes at once (what the game holds now); they reach the disk on a worker thread.</summary>
        void SaveAsync(string containerName, string fileName, Action<Stream> saveAction);

        bool FileExists(string containerName, string fileName);

        /// <summary>Hands the action the file's stream to read, once the writes queued before have ended.</summary>
        void Load(string containerName, string fileName, Action<Stream> loadAction);
    }

    public abstract class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        /// <summary>The writes of every device, in order; reads wait for them.</summary>
        static Task s_writes = Task.CompletedTask;
        static readonly object s_lock = new object();

        StorageDevice m_device;
        bool m_prompt;

        protected SaveDevice()
            : base(null)
        {
        }

        public event EventHandler DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        public bool IsReady
        {
            get { return m_device != null && m_device.IsConnected; }
        }

        /// <summary>Shows the device selector at the next update, unless a device is ready.</summary>
        public void PromptForDevice()
        {
            if (!IsReady)
                m_prompt = true;
        }

        /// <summary>Shows the selector that fits the device (any player's, or one player's).</summary>
        protected abstract IAsyncResult BeginShowSelector(AsyncCallback callback);

        public override void Update(GameTime gameTime)
        {
            if (m_device != null && !m_device.IsConnected)
            {
                m_device = null;
                Respond(DeviceDisconnected);
            }
            if (m_prompt && !Guide.IsVisible)
            {
                m_prompt = false;
                BeginShowSelector(result =>
                {
                    m_device = Guide.EndShowStorageDeviceSelector(result);
                    if (m_device == null)
                        Respond(DeviceSelectorCanceled);
                    else if (DeviceSelected != null)
                        DeviceSelected(this, EventArgs.Empty);
                });
            }
            base.Update(gameTime);
        }

        void Respond(EventHandler<SaveDeviceEventArgs> handler)
        {
            SaveDeviceEventArgs args = new SaveDeviceEventArgs();
            if (handler != null)
                handler(this, args);
            if (args.Response == SaveDeviceEventResponse.Force)
                m_prompt = true;
        }

        string GetPath(string containerName, string fileName)
        {
            if (!IsReady)
                throw new InvalidOperationException("No storage device is ready.");
            using (StorageContainer container = m_device.EndOpenContainer(m_device.BeginOpenContainer(containerName, null, null)))
                return Path.Combine(container.Path, fileName);
        }

        static void WaitForWrites()
        {
            Task writes;
            lock (s_lock)
                writes = s_writes;
            writes.Wait();
        }

        public void SaveAsync(string containerName, string fileName, Action<Stream> saveAction)
        {
            string path = GetPath(containerName, fileName);
            MemoryStream bytes = new MemoryStream();
            saveAction(bytes);
            byte[] data = bytes.ToArray();
            lock (s_lock)
                s_writes = s_writes.ContinueWith(previous => File.WriteAllBytes(path, data));
        }

        public bool FileExists(string containerName, string fileName)
        {
            WaitForWrites();
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            WaitForWrites();
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
                loadAction(stream);
        }
    }

    /// <summary>A save device shared by every player: the selector is shown to any of them.</summary>
    public class SharedSaveDevice : SaveDevice
    {
        protected override IAsyncResult BeginShowSelector(AsyncCallback callback)
        {
            return Guide.BeginShowStorageDeviceSelector(callback, null);
        }
    }
}
