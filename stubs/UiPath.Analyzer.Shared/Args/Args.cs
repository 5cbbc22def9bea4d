// Stand-in for the analyzer's run arguments (UiPath.Analyzer.Shared.Args): the project and files the client
// asks to analyze.
using UiPath.Studio.Activities.Api.Analyzer.InspectionObjects;

namespace UiPath.Analyzer.Shared.Args;

public class WorkItem
{
    public string Path { get; set; }
    /// <summary>Set by the analyzer to tell the client which run a callback is about.</summary>
    public string WorkItemId { get; set; }
}

public class ProjectWorkItem : WorkItem
{
    public WorkItem[] Files { get; set; } = Array.Empty<WorkItem>();
    public string Directory { get; set; }
    public string DisplayName { get; set; }
    public string ProjectOutputType { get; set; }
    public string ProjectProfileType { get; set; }
    public string ExpressionLanguage { get; set; }
    public bool RequiresUserInteraction { get; set; }
    public bool SupportsPersistence { get; set; }
    public bool HasModernBehavior { get; set; }
    public string EntryPoint { get; set; }
    public string ExceptionHandlerWorkflow { get; set; }
    public List<string> EntryPoints { get; set; } = new();
    public List<string> IgnoredFiles { get; set; } = new();
    public List<string> TestCases { get; set; } = new();
    public List<TemplateModel> Templates { get; set; } = new();
    public List<string> Tags { get; set; } = new();
    public string AutomationHubIdeaUrl { get; set; }
    public ObjectBrowserContext ObjectBrowserContext { get; set; }
    public List<PackageReference> PackageReferences { get; set; } = new();
    public List<WebServiceReference> WebServices { get; set; } = new();
}

public class TemplateModel : ITemplateModel
{
    public string Path { get; set; }
}

public class PackageReference
{
    public string Name { get; set; }
    public string Version { get; set; }
    public string FullPath { get; set; }
    public List<string> Assemblies { get; set; } = new();
}

public class WebServiceReference
{
    public string Name { get; set; }
    public string WebDocumentUri { get; set; }
    public string WebServiceType { get; set; }
    public List<string> Assemblies { get; set; } = new();
}

/// <summary>The project's packages that carry object-library elements.</summary>
public class ObjectBrowserContext
{
    public List<string> ObjectBrowserPackages { get; set; } = new();
    public Dictionary<string, string> ProjectPackageMapping { get; set; } = new();
    public Dictionary<string, string> TopLevelDependencyMapping { get; set; } = new();
}
