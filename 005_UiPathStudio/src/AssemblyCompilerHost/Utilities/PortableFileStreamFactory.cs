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

        public Stream Create(string path, FileMode mode) => _fileStream.Create(path?.FixPathSeparators(), mode);
        public Stream Create(string path, FileMode mode, FileAccess access) => _fileStream.Create(path?.FixPathSeparators(), mode, access);
        public Stream Create(string path, FileMode mode, FileAccess access, FileShare share) => _fileStream.Create(path?.FixPathSeparators(), mode, access, share);
        public Stream Create(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize) => _fileStream.Create(path?.FixPathSeparators(), mode, access, share, bufferSize);
        public Stream Create(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options) => _fileStream.Create(path?.FixPathSeparators(), mode, access, share, bufferSize, options);
        public Stream Create(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, bool useAsync) => _fileStream.Create(path?.FixPathSeparators(), mode, access, share, bufferSize, useAsync);
        public Stream Create(SafeFileHandle handle, FileAccess access) => _fileStream.Create(handle, access);
        public Stream Create(SafeFileHandle handle, FileAccess access, int bufferSize) => _fileStream.Create(handle, access, bufferSize);
        public Stream Create(SafeFileHandle handle, FileAccess access, int bufferSize, bool isAsync) => _fileStream.Create(handle, access, bufferSize, isAsync);

    }
}
