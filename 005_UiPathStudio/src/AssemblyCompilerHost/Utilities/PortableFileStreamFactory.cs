/*
 * Decorates a file-stream factory so that each overload taking a path runs it through
 * FixPathSeparators before delegating, with the other arguments passed as given. Overloads that
 * take a SafeFileHandle or an existing FileStream have no path and pass straight through, and a
 * null path stays null. FileSystem reports the inner factory's file system.
 */
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableFileStreamFactory : IFileStreamFactory
    {
        private readonly IFileStreamFactory _fileStream;

        internal PortableFileStreamFactory(IFileStreamFactory fileStream) => _fileStream = fileStream;

        public FileSystemStream New(string path, FileMode mode) => _fileStream.New(path?.FixPathSeparators(), mode);
        public FileSystemStream New(string path, FileMode mode, FileAccess access) => _fileStream.New(path?.FixPathSeparators(), mode, access);
        public FileSystemStream New(string path, FileMode mode, FileAccess access, FileShare share) => _fileStream.New(path?.FixPathSeparators(), mode, access, share);
        public FileSystemStream New(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize) => _fileStream.New(path?.FixPathSeparators(), mode, access, share, bufferSize);
        public FileSystemStream New(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options) => _fileStream.New(path?.FixPathSeparators(), mode, access, share, bufferSize, options);
        public FileSystemStream New(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, bool useAsync) => _fileStream.New(path?.FixPathSeparators(), mode, access, share, bufferSize, useAsync);
        public FileSystemStream New(SafeFileHandle handle, FileAccess access) => _fileStream.New(handle, access);
        public FileSystemStream New(SafeFileHandle handle, FileAccess access, int bufferSize) => _fileStream.New(handle, access, bufferSize);
        public FileSystemStream New(SafeFileHandle handle, FileAccess access, int bufferSize, bool isAsync) => _fileStream.New(handle, access, bufferSize, isAsync);
        public FileSystemStream New(string path, FileStreamOptions options) => _fileStream.New(path?.FixPathSeparators(), options);
        public FileSystemStream Wrap(FileStream fileStream) => _fileStream.Wrap(fileStream);
        public IFileSystem FileSystem => _fileStream.FileSystem;

    }
}
