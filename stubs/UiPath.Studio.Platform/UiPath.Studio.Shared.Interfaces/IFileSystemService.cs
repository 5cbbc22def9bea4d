// Stand-in for the platform's shared services (UiPath.Studio.Shared.Interfaces). Registered only.
namespace UiPath.Studio.Shared.Interfaces;

public interface IFileSystemService
{
}
