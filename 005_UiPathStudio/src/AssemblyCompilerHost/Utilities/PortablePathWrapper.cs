/*
 * Path wrapper whose Combine overloads run each segment through FixPathSeparators before
 * combining. In the params overload a null array and null elements stay null. Other IPath members
 * are inherited unchanged.
 */
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    internal class PortablePathWrapper : PathWrapper
    {
        public PortablePathWrapper(IFileSystem fileSystem) : base(fileSystem) { }

        public override string Combine(string path1, string path2) => base.Combine(path1?.FixPathSeparators(), path2?.FixPathSeparators());
        public override string Combine(string path1, string path2, string path3) => base.Combine(path1?.FixPathSeparators(), path2?.FixPathSeparators(), path3?.FixPathSeparators());
        public override string Combine(string path1, string path2, string path3, string path4) => base.Combine(path1?.FixPathSeparators(), path2?.FixPathSeparators(), path3?.FixPathSeparators(), path4?.FixPathSeparators());
        public override string Combine(params string[] paths) => base.Combine(paths?.Select(path => path?.FixPathSeparators()).ToArray());
    }
}
