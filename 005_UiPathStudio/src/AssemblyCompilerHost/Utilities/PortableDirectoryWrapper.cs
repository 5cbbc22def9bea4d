/*
 * Directory wrapper over the given file system in which Exists and CreateDirectory run the path
 * through FixPathSeparators first. Every other member is inherited unchanged.
 */
using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableDirectoryWrapper : DirectoryWrapper
    {
        internal PortableDirectoryWrapper(IFileSystem fileSystem) : base(fileSystem) { }

        public override bool Exists(string path) => base.Exists(path?.FixPathSeparators());
        public override IDirectoryInfo CreateDirectory(string path) => base.CreateDirectory(path?.FixPathSeparators());
    }
}
