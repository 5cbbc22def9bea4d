/*
 * Supplies the directory loader base with a loading step that uses Assembly.LoadFrom on each path,
 * so assemblies load from their file location.
 */
using System.IO.Abstractions;
using System.Reflection;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal sealed class DirectoryAssemblyLoader : DirectoryAssemblyLoaderBase, IDirectoryAssemblyLoader
    {
        #region Constructors

        public DirectoryAssemblyLoader(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }

        #endregion


        #region Overrides

        protected override Assembly LoadAssembly(string assemblyPath) => Assembly.LoadFrom(assemblyPath);

        #endregion
    }
}
