/*
 * Decorates a file-info factory so that New first runs the name through FixPathSeparators. A null
 * name stays null, and Wrap and FileSystem pass through unchanged.
 */
using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableFileInfoFactory : IFileInfoFactory
    {
        private readonly IFileInfoFactory _fileInfo;

        internal PortableFileInfoFactory(IFileInfoFactory fileInfo) => _fileInfo = fileInfo;

        public IFileInfo New(string fileName) => 
            _fileInfo.New(fileName?.FixPathSeparators());
        public IFileInfo Wrap(FileInfo fileInfo) => _fileInfo.Wrap(fileInfo);
        public IFileSystem FileSystem => _fileInfo.FileSystem;
    }
}
