using UiPath.Studio.Contracts.Project;

namespace UiPath.Studio.ProjectPackager.Packager.Services
{
    /// <summary>
    /// A no-operation implementation of IProjectReloader for headless/pack-only use.
    /// Save and reload are intentionally no-ops.
    /// </summary>
    public sealed class NoOpProjectReloader : IProjectReloader
    {
        public Task SaveDocumentsAsync()
            => Task.CompletedTask;

        public Task ReloadAsync(bool saveProject = true, bool reloadFromDisk = false)
            => Task.CompletedTask;
    }
}
