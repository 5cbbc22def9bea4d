/*
 * Loads one assembly from its file path and returns it.
 */
using System.Reflection;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IAssemblyLoader
{
    Assembly Load(string assemblyPath);
}
