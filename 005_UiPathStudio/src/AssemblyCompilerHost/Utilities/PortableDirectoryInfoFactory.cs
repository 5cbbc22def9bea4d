using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableDirectoryInfoFactory : IDirectoryInfoFactory
    {
        private readonly IDirectoryInfoFactory _directoryInfo;

        internal PortableDirectoryInfoFactory(IDirectoryInfoFactory directoryInfo) => _directoryInfo = directoryInfo;

        public DirectoryInfoBase FromDirectoryName(string directoryName) =>
            _directoryInfo.FromDirectoryName(directoryName?.FixPathSeparators());
    }
}
