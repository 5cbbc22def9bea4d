/*
 * Loads an assembly from a file path with Assembly.LoadFrom, which throws if the file is missing.
 */
using System.Reflection;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services;

internal class DataBaseAssemblyLoader : IAssemblyLoader
{
    public Assembly Load(string assemblyPath)
    {
        return Assembly.LoadFrom(assemblyPath);
    }
}
