/*
 * Holds the host executable's file name as a shared constant.
 */
using UiPath.Studio.AssemblyCompilerHost.Configuration;
using UiPath.Studio.AssemblyCompilerHost.Shared.CLI;

namespace UiPath.Studio.AssemblyCompilerHost.Shared;

public static class AssemblyCompilerHostUtils
{
    public const string AppName = "UiPath.Studio.AssemblyCompiler.Host.exe";
}
