// Stand-in for the workflow-processor logging library (UiPath.WorkflowProcessor.Common.Logging).
namespace UiPath.WorkflowProcessor.Common.Logging;

/// <summary>A named step of a run; its lines carry the path of step names from the outermost one.</summary>
public class LoggingScope
{
    public LoggingScope(string name, LoggingScope parent = null)
    {
        Name = name;
        Parent = parent;
        Path = parent == null ? name : parent.Path + "/" + name;
        Logger = new Logger(Path);
    }

    public string Name { get; }

    public LoggingScope Parent { get; }

    public string Path { get; }

    public Logger Logger { get; }

    public LoggingScope CreateChild(string name) => new(name, this);
}
