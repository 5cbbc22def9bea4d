// Stand-in for the generated-assemblies engine's extended file system (UiPath.Studio.Contracts.FileSystem): the host only registers it, no job calls it.
namespace UiPath.Studio.Contracts.FileSystem;

public interface IExtendedFileSystemWrapper
{
}
