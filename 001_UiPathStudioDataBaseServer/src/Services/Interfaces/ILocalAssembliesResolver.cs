/*
 * An assembly loader under a separate name; it adds no members.
 */
namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface ILocalAssembliesResolver : IAssemblyLoader
{
}
