/*
 * Declares a listing of the assemblies found under a path, with an optional file filter that
 * defaults to null.
 */
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    public interface IDirectoryAssemblyLoader
    {
        IReadOnlyCollection<Assembly> GetAssemblies(string path, string fileFilter = null);
    }
}
