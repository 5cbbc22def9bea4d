using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableFileInfoFactory : IFileInfoFactory
    {
        private readonly IFileInfoFactory _fileInfo;

        internal PortableFileInfoFactory(IFileInfoFactory fileInfo) => _fileInfo = fileInfo;

        public FileInfoBase FromFileName(string fileName) => 
            _fileInfo.FromFileName(fileName?.FixPathSeparators());
    }
}
