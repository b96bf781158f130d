// Stand-in for PCLStorage: real folders and files on disk, under the phone's storage folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    /// <summary>
    /// PCLStorage's own IFolder methods also take a CancellationToken, and it has further members
    /// to get, list and delete folders and files, which are not declared here.
    /// </summary>
    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    /// <summary>
    /// PCLStorage's own IFile also has members to open, rename, move and delete the file.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task WriteAllTextAsync(string contents);
        Task<string> ReadAllTextAsync();
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new PhoneFileSystem();
    }

    // The phone's storage folder: $PHONE_STORAGE, read at each use, else ~/.phone-storage.
    sealed class PhoneFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
                if (string.IsNullOrWhiteSpace(root))
                {
                    root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phone-storage");
                }
                return new DiskFolder(Directory.CreateDirectory(root).FullName);
            }
        }
    }

    sealed class DiskFolder : IFolder
    {
        public DiskFolder(string path) => Path = path;

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            string path = Claim(desiredName, option);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            return Task.FromResult<IFolder>(new DiskFolder(Directory.CreateDirectory(path).FullName));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string path = Child(name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string path = Child(name);
            // Errors here and in Claim throw at the call itself, before any task exists, where
            // PCLStorage's async methods put them in the returned task.
            return File.Exists(path) ? Task.FromResult<IFile>(new DiskFile(path))
                : throw new FileNotFoundException($"No file '{name}' in {Path}.", path);
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string path = Claim(desiredName, option);
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        string Child(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException($"'{name}' is not a file or folder name.", nameof(name));
            }
            return System.IO.Path.Combine(Directory.CreateDirectory(Path).FullName, name);
        }

        static bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

        // The path a new item gets under the collision option.
        string Claim(string desiredName, CreationCollisionOption option)
        {
            string path = Child(desiredName);
            if (Exists(path) && option == CreationCollisionOption.FailIfExists)
            {
                throw new IOException($"'{desiredName}' already exists in {Path}.");
            }
            string stem = System.IO.Path.GetFileNameWithoutExtension(desiredName);
            string extension = System.IO.Path.GetExtension(desiredName);
            for (int n = 2; Exists(path) && option == CreationCollisionOption.GenerateUniqueName; n++)
            {
                path = Child($"{stem} ({n}){extension}");
            }
            return path;
        }
    }

    sealed class DiskFile : IFile
    {
        public DiskFile(string path) => Path = path;

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task WriteAllTextAsync(string contents)
        {
            File.WriteAllText(Path, contents ?? "");
            return Task.CompletedTask;
        }

        public Task<string> ReadAllTextAsync() => Task.FromResult(File.ReadAllText(Path));
    }
}
