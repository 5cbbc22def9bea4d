/*
 * Reports the version string of the database assemblies.
 */
namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IDbVersionService
{
    string GetDbAssembliesVersion();
}
