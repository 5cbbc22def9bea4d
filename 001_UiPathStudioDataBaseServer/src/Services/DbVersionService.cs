/*
 * Returns the version string of the assembly that holds this service. It prefers the informational
 * version attribute and otherwise falls back to the assembly version.
 */
using System.Diagnostics;
using System.Reflection;

using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services;

internal sealed class DbVersionService : IDbVersionService
{
    public string GetDbAssembliesVersion()
    {
        var thisAssembly = Assembly.GetAssembly(typeof(DbVersionService));

        string? result = null;
        try
        {
            result = thisAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)
                .OfType<AssemblyInformationalVersionAttribute>().FirstOrDefault()?.InformationalVersion;
            if (result == null)
                Trace.TraceError("GetDbAssembliesVersion: product version not available");
        }
        catch (Exception e)
        {
            e.Trace("GetDbAssembliesVersion");
        }
        if (result == null)
            result = thisAssembly.GetName().Version.ToString(3);

        return result;
    }
}
