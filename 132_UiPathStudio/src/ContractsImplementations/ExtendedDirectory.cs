using System.IO.Abstractions;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ContractsImplementations
{
    /// <summary>
    /// The disk's directory operations, except that a recursive delete and a move go through the
    /// registered file-system handlers.
    /// </summary>
    internal class ExtendedDirectory : DirectoryWrapper
    {
        private readonly IFileSystem _fileSystem;
        private readonly FileSystemServiceSelector _serviceSelector;

        public ExtendedDirectory(IFileSystem fileSystem, FileSystemServiceSelector serviceSelector) : base(fileSystem)
        {
            _fileSystem = fileSystem;
            _serviceSelector = serviceSelector;
        }

        public override void Delete(string path, bool recursive)
        {
            if (!recursive)
            {
                base.Delete(path, false);
                return;
            }

            var directory = new DirectoryInfoWrapper(_fileSystem, new System.IO.DirectoryInfo(path));
            _serviceSelector.Execute<IFileSystemOperations>(directory, s => s.Delete(directory));
        }

        public override void Move(string sourceDirName, string destDirName)
        {
            var from = new DirectoryInfoWrapper(_fileSystem, new System.IO.DirectoryInfo(sourceDirName));
            var to = new DirectoryInfoWrapper(_fileSystem, new System.IO.DirectoryInfo(destDirName));
            _serviceSelector.Execute<IFileSystemOperations>(from, s => s.Move(from, to));
        }
    }

    /// <summary>
    /// Directory infos whose delete and move go through the given directory operations.
    /// </summary>
    internal class ExtendedDirectoryInfoFactory : IDirectoryInfoFactory
    {
        private readonly IFileSystem _fileSystem;
        private readonly IDirectory _directory;

        public ExtendedDirectoryInfoFactory(IFileSystem fileSystem, IDirectory directory)
        {
            _fileSystem = fileSystem;
            _directory = directory;
        }

        public IFileSystem FileSystem => _fileSystem;

        public IDirectoryInfo New(string path) => new ExtendedDirectoryInfo(_fileSystem, new System.IO.DirectoryInfo(path), _directory);

        public IDirectoryInfo Wrap(System.IO.DirectoryInfo directoryInfo) =>
            directoryInfo == null ? null : new ExtendedDirectoryInfo(_fileSystem, directoryInfo, _directory);

        private class ExtendedDirectoryInfo : DirectoryInfoWrapper
        {
            private readonly IDirectory _directory;

            public ExtendedDirectoryInfo(IFileSystem fileSystem, System.IO.DirectoryInfo instance, IDirectory directory)
                : base(fileSystem, instance)
            {
                _directory = directory;
            }

            public override void Delete(bool recursive) => _directory.Delete(FullName, recursive);

            public override void MoveTo(string destDirName) => _directory.Move(FullName, destDirName);
        }
    }

    /// <summary>
    /// File infos over the given file operations.
    /// </summary>
    internal class ExtendedFileInfoFactory : IFileInfoFactory
    {
        private readonly IFileSystem _fileSystem;
        private readonly IFile _file;

        public ExtendedFileInfoFactory(IFileSystem fileSystem, IFile file)
        {
            _fileSystem = fileSystem;
            _file = file;
        }

        public IFileSystem FileSystem => _fileSystem;

        public IFileInfo New(string fileName) => new ExtendedFileInfo(_fileSystem, new System.IO.FileInfo(fileName), _file);

        public IFileInfo Wrap(System.IO.FileInfo fileInfo) =>
            fileInfo == null ? null : new ExtendedFileInfo(_fileSystem, fileInfo, _file);

        private class ExtendedFileInfo : FileInfoWrapper
        {
            private readonly IFile _file;

            public ExtendedFileInfo(IFileSystem fileSystem, System.IO.FileInfo instance, IFile file) : base(fileSystem, instance)
            {
                _file = file;
            }

            public override void Delete() => _file.Delete(FullName);
        }
    }

    /// <summary>
    /// The disk's drives.
    /// </summary>
    internal class ExtendedDriveInfoFactory : IDriveInfoFactory
    {
        private readonly IFileSystem _fileSystem;

        public ExtendedDriveInfoFactory(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public IFileSystem FileSystem => _fileSystem;

        public IDriveInfo[] GetDrives() => _fileSystem.DriveInfo.GetDrives();

        public IDriveInfo New(string driveName) => _fileSystem.DriveInfo.New(driveName);

        public IDriveInfo Wrap(System.IO.DriveInfo driveInfo) => _fileSystem.DriveInfo.Wrap(driveInfo);
    }
}
