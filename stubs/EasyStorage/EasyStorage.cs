// Stand-in for the EasyStorage library (not served on NuGet): a small working replacement with
// the members the game calls. On a PC the storage device is the disk: files are real files, one
// folder per container, under the user's local application data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language { English }

    public static class EasyStorageSettings
    {
        /// <summary>The languages of the device prompts; the disk needs no prompt, so none is shown.</summary>
        public static Language[] SupportedLanguages { get; private set; } = { Language.English };

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public enum SaveDeviceEventResponse { Nothing, Prompt, Force }

    public class SaveDeviceEventArgs : EventArgs
    {
        public PlayerIndex? PlayerToPrompt { get; set; }
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, Action<Stream> loadAction);
        void SaveAsync(string containerName, string fileName, Action<Stream> saveAction);
    }

    /// <summary>A storage device; as a game component it raises its events on the game's thread.</summary>
    public abstract class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        readonly object fileLock = new object();
        bool prompting;

        protected SaveDevice() : base(null) { }

        public event EventHandler<EventArgs> DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        /// <summary>The folder that holds the containers.</summary>
        protected abstract string RootFolder { get; }

        public bool IsReady { get; private set; }

        /// <summary>Asks for a device; the disk is always there, so the next update selects it.</summary>
        public void PromptForDevice()
        {
            prompting = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (prompting)
            {
                prompting = false;
                Directory.CreateDirectory(RootFolder);
                IsReady = true;
                DeviceSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        string PathOf(string containerName, string fileName)
        {
            return Path.Combine(RootFolder, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            lock (fileLock)
                using (Stream stream = File.OpenRead(PathOf(containerName, fileName)))
                    loadAction(stream);
        }

        /// <summary>Writes the file on a worker thread; a whole file replaces the old one.</summary>
        public void SaveAsync(string containerName, string fileName, Action<Stream> saveAction)
        {
            Task.Run(() =>
            {
                lock (fileLock)
                {
                    string path = PathOf(containerName, fileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (Stream stream = File.Create(path + ".tmp"))
                        saveAction(stream);
                    File.Move(path + ".tmp", path, true);
                }
            });
        }
    }

    /// <summary>The device shared by every player: the local application data folder.</summary>
    public class SharedSaveDevice : SaveDevice
    {
        protected override string RootFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify); }
        }
    }
}
