// Stand-in for the Xbox storage devices (Microsoft.Xna.Framework.Storage). The device is a folder
// on disk, Folder (default: Robot_2 under the user's local data folder, or ROBOT2_STORAGE), and a
// container is a subfolder of it. Begin... calls complete at once: the callback runs before they
// return. The selector finds no device, as if cancelled, when the folder cannot be made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>An operation that is done at once: End... runs Work and hands back its answer.</summary>
    class CompletedResult : IAsyncResult
    {
        readonly Func<object> Work;

        CompletedResult(object state, Func<object> work)
        {
            AsyncState = state;
            Work = work;
        }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public static IAsyncResult Complete(AsyncCallback callback, object state, Func<object> work)
        {
            IAsyncResult done = new CompletedResult(state, work);
            if (callback != null)
                callback(done);
            return done;
        }

        public static object End(IAsyncResult result)
        {
            return ((CompletedResult)result).Work();
        }
    }

    public sealed class StorageDevice
    {
        public static string Folder = Environment.GetEnvironmentVariable("ROBOT2_STORAGE") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Robot_2");

        readonly string path;

        StorageDevice(string path)
        {
            this.path = path;
        }

        public bool IsConnected { get { return Directory.Exists(path); } }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(callback, state, () =>
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    return new StorageDevice(Folder);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                return null;
            });
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)CompletedResult.End(result);
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(path, displayName);
            return CompletedResult.Complete(callback, state, () =>
            {
                Directory.CreateDirectory(folder);
                return new StorageContainer(folder);
            });
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)CompletedResult.End(result);
        }
    }

    /// <summary>A folder; Dispose closes the files still open in it.</summary>
    public sealed class StorageContainer : IDisposable
    {
        readonly string Path;
        readonly List<Stream> open = new List<Stream>();

        internal StorageContainer(string path)
        {
            Path = path;
        }

        public bool FileExists(string file)
        {
            return File.Exists(System.IO.Path.Combine(Path, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return Track(File.Open(System.IO.Path.Combine(Path, file), mode));
        }

        public Stream CreateFile(string file)
        {
            return Track(File.Create(System.IO.Path.Combine(Path, file)));
        }

        Stream Track(Stream stream)
        {
            open.Add(stream);
            return stream;
        }

        public void Dispose()
        {
            foreach (Stream stream in open)
                stream.Dispose();
            open.Clear();
        }
    }
}
