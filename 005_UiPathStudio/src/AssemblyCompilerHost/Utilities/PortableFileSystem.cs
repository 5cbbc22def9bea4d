/*
 * IFileSystem decorator whose File, Directory, Path, FileStream, FileInfo and DirectoryInfo
 * members run paths through FixPathSeparators. Each wrapper is built on first access with ??= and
 * then reused. File, Directory and Path wrap the inner file system, while the three factories wrap
 * the inner system's factories. DriveInfo, FileSystemWatcher, FileVersionInfo and RandomAccess are
 * returned from the inner system unchanged.
 */
using System.IO.Abstractions;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    public class PortableFileSystem : IFileSystem
    {
        private readonly IFileSystem _fileSystem;
        private PortableFileWrapper _file;
        private PortablePathWrapper _path;
        private PortableDirectoryWrapper _directory;
        private PortableFileStreamFactory _fileStream;
        private PortableDirectoryInfoFactory _directoryInfo;
        private PortableFileInfoFactory _fileInfo;

        public PortableFileSystem(IFileSystem fileSystem) => _fileSystem = fileSystem;

        public IFile File => _file ??= new(_fileSystem);

        public IDirectory Directory => _directory ??= new(_fileSystem);

        public IFileInfoFactory FileInfo => _fileInfo ??= new(_fileSystem.FileInfo);

        public IFileStreamFactory FileStream => _fileStream ??= new(_fileSystem.FileStream);

        public IPath Path => _path ??= new(_fileSystem);

        public IDirectoryInfoFactory DirectoryInfo => _directoryInfo ??= new(_fileSystem.DirectoryInfo);

        public IDriveInfoFactory DriveInfo => _fileSystem.DriveInfo;

        public IFileSystemWatcherFactory FileSystemWatcher => _fileSystem.FileSystemWatcher;

        public IFileVersionInfoFactory FileVersionInfo => _fileSystem.FileVersionInfo;

        public IRandomAccess RandomAccess => _fileSystem.RandomAccess;
    }
}
