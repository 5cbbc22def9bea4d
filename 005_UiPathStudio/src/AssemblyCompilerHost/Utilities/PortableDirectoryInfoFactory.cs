/*
 * Decorates a directory-info factory so that New first runs the name through FixPathSeparators.
 * Wrap and FileSystem pass through unchanged, and a null name stays null.
 */
using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableDirectoryInfoFactory : IDirectoryInfoFactory
    {
        private readonly IDirectoryInfoFactory _directoryInfo;

        internal PortableDirectoryInfoFactory(IDirectoryInfoFactory directoryInfo) => _directoryInfo = directoryInfo;

        public IDirectoryInfo New(string directoryName) =>
            _directoryInfo.New(directoryName?.FixPathSeparators());
        public IDirectoryInfo Wrap(DirectoryInfo directoryInfo) => _directoryInfo.Wrap(directoryInfo);
        public IFileSystem FileSystem => _directoryInfo.FileSystem;
    }
}
