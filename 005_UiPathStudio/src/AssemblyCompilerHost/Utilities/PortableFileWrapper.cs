/*
 * File wrapper over the given file system that runs paths through FixPathSeparators only for
 * Exists, both ReadAllText overloads and both Copy overloads, where source and destination are
 * each normalized. All other IFile members, such as writes and deletes, get the path exactly as
 * given.
 */
using System.IO.Abstractions;
using System.Text;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortableFileWrapper : FileWrapper
    {
        internal PortableFileWrapper(IFileSystem fileSystem) : base(fileSystem) { }

        public override bool Exists(string path) => base.Exists(path?.FixPathSeparators());
        public override string ReadAllText(string path) => base.ReadAllText(path?.FixPathSeparators());
        public override string ReadAllText(string path, Encoding encoding) => base.ReadAllText(path?.FixPathSeparators(), encoding);
        public override void Copy(string sourceFileName, string destFileName, bool overwrite) => base.Copy(sourceFileName?.FixPathSeparators(), destFileName?.FixPathSeparators(), overwrite);
        public override void Copy(string sourceFileName, string destFileName) => base.Copy(sourceFileName?.FixPathSeparators(), destFileName?.FixPathSeparators());
    }
}
