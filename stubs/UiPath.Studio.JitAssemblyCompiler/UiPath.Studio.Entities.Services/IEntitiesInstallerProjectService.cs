// Stand-in for the generated-assemblies engine's entities (UiPath.Studio.Entities.Services): the host only registers it, no job calls it.
namespace UiPath.Studio.Entities.Services;

public interface IEntitiesInstallerProjectService
{
}
