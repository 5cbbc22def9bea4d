// Stand-in for the designer's project repository (UiPath.Project): reads project.json with Newtonsoft.
using Newtonsoft.Json;

namespace UiPath.Project;

public interface IWorkflowProjectRepository
{
    WorkflowProject OpenProjectFromText(string json, string path, bool detach);
}

public sealed class WorkflowProjectRepository : IWorkflowProjectRepository
{
    /// <summary>Reads the project whose project.json at <paramref name="path"/> holds <paramref name="json"/>.</summary>
    public WorkflowProject OpenProjectFromText(string json, string path, bool detach)
    {
        var project = JsonConvert.DeserializeObject<WorkflowProject>(json)
            ?? throw new InvalidDataException($"'{path}' holds no project.");
        project.FilePath = path;
        project.Name ??= Path.GetFileName(Path.GetDirectoryName(path));
        return project;
    }
}
