// Stand-in for the platform's project contracts (UiPath.Studio.Contracts.Project).
namespace UiPath.Studio.Contracts.Project;

public interface IProjectReloader
{
    Task SaveDocumentsAsync();
    Task ReloadAsync(bool saveProject = true, bool reloadFromDisk = false);
}
