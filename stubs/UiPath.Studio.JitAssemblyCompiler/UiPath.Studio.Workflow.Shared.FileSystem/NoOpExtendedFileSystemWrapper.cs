// Stand-in for the generated-assemblies engine's extended file system (UiPath.Studio.Workflow.Shared.FileSystem): the host only registers it, no job calls it.
namespace UiPath.Studio.Workflow.Shared.FileSystem;

public sealed class NoOpExtendedFileSystemWrapper : UiPath.Studio.Contracts.FileSystem.IExtendedFileSystemWrapper
{
}
