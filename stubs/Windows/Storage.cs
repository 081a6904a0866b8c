// Stand-in for Windows.Storage and Windows.Storage.Streams on real directories: the app's local folder and
// settings (~/.local/share/VALLEMEX) and the pictures library (~/Pictures), which the phone host can move.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IOPath = System.IO.Path;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists
    }

    public enum FileAccessMode
    {
        Read,
        ReadWrite
    }

    public interface IStorageItem
    {
        string Path { get; }
    }

    public interface IStorageFile : IStorageItem
    {
    }

    public sealed class StorageFile : IStorageFile
    {
        internal StorageFile(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            var access = accessMode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite;
            return Task.FromResult<IRandomAccessStream>(new RandomAccessStream(new FileStream(this.Path, FileMode.Open, access)));
        }

        public Task<IInputStream> OpenSequentialReadAsync()
        {
            return Task.FromResult<IInputStream>(new RandomAccessStream(File.OpenRead(this.Path)));
        }
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            Directory.CreateDirectory(this.Path);
            var path = IOPath.Combine(this.Path, desiredName);
            for (var n = 2; options == CreationCollisionOption.GenerateUniqueName && File.Exists(path); n++)
            {
                path = IOPath.Combine(this.Path, IOPath.GetFileNameWithoutExtension(desiredName) + " (" + n + ")" + IOPath.GetExtension(desiredName));
            }
            // With FailIfExists an existing file is returned untouched and no error is raised in
            // this stub, unlike Windows, which throws when the file already exists.
            if (!File.Exists(path) || options == CreationCollisionOption.ReplaceExisting)
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            return Task.FromResult(new StorageFile(path));
        }

        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            // The collision option is ignored in this stub: the folder is created or opened under
            // the given name in every case, unlike Windows, where FailIfExists throws on an
            // existing folder and GenerateUniqueName picks a new name.
            return Task.FromResult(new StorageFolder(Directory.CreateDirectory(IOPath.Combine(this.Path, desiredName)).FullName));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            var path = IOPath.Combine(this.Path, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No such file: " + path, path);
            }
            return Task.FromResult(new StorageFile(path));
        }
    }

    public static class KnownFolders
    {
        internal static string PicturesPath = IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pictures");

        public static StorageFolder PicturesLibrary
        {
            get { return new StorageFolder(PicturesPath); }
        }
    }

    public static class FileIO
    {
        public static Task WriteBytesAsync(IStorageFile file, byte[] buffer)
        {
            return File.WriteAllBytesAsync(file.Path, buffer);
        }
    }

    public sealed class ApplicationData
    {
        internal static string LocalPath = IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VALLEMEX");

        private static readonly ApplicationData current = new ApplicationData();

        public static ApplicationData Current
        {
            get { return current; }
        }

        public StorageFolder LocalFolder
        {
            get { return new StorageFolder(LocalPath); }
        }

        public ApplicationDataContainer LocalSettings
        {
            get { return new ApplicationDataContainer(IOPath.Combine(LocalPath, "settings.txt")); }
        }
    }

    public sealed class ApplicationDataContainer
    {
        internal ApplicationDataContainer(string file)
        {
            this.Values = new ApplicationDataContainerSettings(file);
        }

        public ApplicationDataContainerSettings Values { get; private set; }
    }

    /// <summary>
    /// Kept in a file, a line a value: name, type and value, so that each value keeps its type across starts.
    /// </summary>
    public sealed class ApplicationDataContainerSettings
    {
        private static readonly object FileLock = new object();
        private readonly string file;

        internal ApplicationDataContainerSettings(string file)
        {
            this.file = file;
        }

        public object this[string key]
        {
            get
            {
                object value;
                return this.Read().TryGetValue(key, out value) ? value : null;
            }
            set
            {
                lock (FileLock)
                {
                    var values = this.Read();
                    values[key] = value;
                    Directory.CreateDirectory(IOPath.GetDirectoryName(this.file));
                    File.WriteAllLines(this.file, values.Select(v => v.Key + "\t" + v.Value.GetType().FullName + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
                }
            }
        }

        private Dictionary<string, object> Read()
        {
            lock (FileLock)
            {
                return !File.Exists(this.file) ? new Dictionary<string, object>() : File.ReadAllLines(this.file)
                    .Select(line => line.Split(new[] { '\t' }, 3))
                    .ToDictionary(p => p[0], p => Convert.ChangeType(p[2], Type.GetType(p[1]), CultureInfo.InvariantCulture));
            }
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public interface IOutputStream : IDisposable
    {
        Task<bool> FlushAsync();
    }

    public interface IRandomAccessStream : IInputStream, IOutputStream
    {
        IInputStream GetInputStreamAt(ulong position);
        IOutputStream GetOutputStreamAt(ulong position);
    }

    /// <summary>
    /// A .NET stream seen as the three Windows Runtime stream kinds; the streams got at a position share it.
    /// </summary>
    internal sealed class RandomAccessStream : IRandomAccessStream
    {
        internal readonly Stream Stream;

        internal RandomAccessStream(Stream stream)
        {
            this.Stream = stream;
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            this.Stream.Position = (long)position;
            return this;
        }

        public IOutputStream GetOutputStreamAt(ulong position)
        {
            this.Stream.Position = (long)position;
            return this;
        }

        public async Task<bool> FlushAsync()
        {
            await this.Stream.FlushAsync();
            return true;
        }

        public void Dispose()
        {
            this.Stream.Dispose();
        }
    }

    public sealed class RandomAccessStreamReference
    {
        private readonly Uri uri;

        private RandomAccessStreamReference(Uri uri)
        {
            this.uri = uri;
        }

        public static RandomAccessStreamReference CreateFromUri(Uri uri)
        {
            return new RandomAccessStreamReference(uri);
        }

        public async Task<IRandomAccessStream> OpenReadAsync()
        {
            using (var client = new HttpClient())
            {
                return new RandomAccessStream(new MemoryStream(await client.GetByteArrayAsync(this.uri)));
            }
        }
    }
}

namespace Windows.Storage.Pickers.Provider
{
    public sealed class FileOpenPickerUI
    {
    }
}

namespace Windows.Storage.Provider
{
    public static class CachedFileUpdater
    {
    }
}

namespace System.IO
{
    /// <summary>
    /// Stand-in for the .NET side of the Windows Runtime streams (System.Runtime.WindowsRuntime).
    /// </summary>
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return ((RandomAccessStream)windowsRuntimeStream).Stream;
        }

        public static Stream AsStreamForWrite(this IOutputStream windowsRuntimeStream)
        {
            return ((RandomAccessStream)windowsRuntimeStream).Stream;
        }

        public static Stream AsStream(this IRandomAccessStream windowsRuntimeStream)
        {
            return ((RandomAccessStream)windowsRuntimeStream).Stream;
        }
    }
}
