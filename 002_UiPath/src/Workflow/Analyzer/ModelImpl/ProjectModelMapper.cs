/*
 * Turns analyzer project data into the models rules work with, in two stages: a work item becomes
 * a summary with normalized paths, and that summary plus the analyzed workflows become the project
 * model. Paths go through EnforcePrimaryDirectorySeparator, and most path sets use
 * case-insensitive ordinal comparison. The second Map finds the entry point and exception handler
 * by exact string equality between each workflow's RelativePath and the names the first Map
 * produced. Workflow paths must therefore use the same relative form and separator as those names.
 * When the work item carries an object browser context, the summary also asks the injected service
 * for library paths and registered dependencies.
 */
using UiPath.Analyzer.Shared.Args;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ModelImpl;

internal sealed class ProjectModelMapper : IProjectModelMapper
{
    /// <summary>
    /// Used only when a work item has an object browser context.
    /// </summary>
    private readonly IAnalyzerObjectBrowserInfoService _objectBrowserService;

    public ProjectModelMapper(IAnalyzerObjectBrowserInfoService objectBrowserService)
    {
        _objectBrowserService = objectBrowserService;
    }

    /// <summary>
    /// A null summary gives null. A null workflows model leaves Workflows, EntryPoint,
    /// ExceptionHandlerWorkflow and SkippedWorkflows null, but CodeSourceFiles becomes an empty
    /// array.
    /// </summary>
    public ProjectModel Map(IProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflows)
    {
        if (projectSummary == null)
        {
            return null;
        }

        var workflows = projectWorkflows?.Workflows;
        // EntryPoint and ExceptionHandlerWorkflow use case-sensitive ==, so "Main.xaml" against
        // "main.xaml" finds nothing. FileTemplates is rebuilt from the templates' paths rather
        // than copied from the summary.
        return new()
        {
            Directory = projectSummary.Directory,
            DisplayName = projectSummary.DisplayName,
            FileNames = projectSummary.FileNames,
            Dependencies = projectSummary.Dependencies,
            ProjectOutputType = projectSummary.ProjectOutputType,
            ProjectProfileType = projectSummary.ProjectProfileType,
            ExpressionLanguage = projectSummary.ExpressionLanguage,
            RequiresUserInteraction = projectSummary.RequiresUserInteraction,
            SupportsPersistence = projectSummary.SupportsPersistence,
            HasModernBehavior = projectSummary.HasModernBehavior,
            EntryPointName = projectSummary.EntryPointName,
            ProjectFilePath = projectSummary.ProjectFilePath,
            ExceptionHandlerWorkflowName = projectSummary.ExceptionHandlerWorkflowName,
            Workflows = workflows,
            CodeSourceFiles = projectWorkflows?.CodeSourceFiles ?? Array.Empty<ICodeSourceFileModel>(),
            EntryPoint = workflows?.FirstOrDefault(a => a.RelativePath == projectSummary.EntryPointName),
            ExceptionHandlerWorkflow = workflows?.FirstOrDefault(a => a.RelativePath == projectSummary.ExceptionHandlerWorkflowName),
            IgnoredFiles = projectSummary.IgnoredFiles,
            SkippedWorkflows = projectWorkflows?.SkippedWorkflows,
            TestCases = projectSummary.TestCases,
            FileTemplates = projectSummary.Templates.Select(t => t!.Path.EnforcePrimaryDirectorySeparator()).ToHashSet(StringComparer.OrdinalIgnoreCase),
            Templates = projectSummary.Templates,
            ObjectBrowserSummary = projectSummary.ObjectBrowserSummary,
            Tags = projectSummary.Tags,
            AutomationHubIdeaUrl = projectSummary.AutomationHubIdeaUrl
        };
    }

    /// <summary>
    /// A null work item gives null. Files, EntryPoint and the project file path go through
    /// MakeRelative against Directory before separator normalization. ExceptionHandlerWorkflow,
    /// EntryPoints, IgnoredFiles, TestCases and template paths get only separator normalization.
    /// </summary>
    public ProjectSummary Map(ProjectWorkItem projectWorkItem)
    {
        if (projectWorkItem == null)
        {
            return null;
        }

        var summary = new ProjectSummary
        {
            Directory = projectWorkItem.Directory,
            DisplayName = projectWorkItem.DisplayName,
            FileNames = projectWorkItem.Files.Select(file => file.Path.MakeRelative(projectWorkItem.Directory).EnforcePrimaryDirectorySeparator())
                .ToHashSet(StringComparer.OrdinalIgnoreCase),
            Dependencies = GetDependencies(projectWorkItem),
            ProjectOutputType = projectWorkItem.ProjectOutputType,
            ProjectProfileType = projectWorkItem.ProjectProfileType,
            ExpressionLanguage = projectWorkItem.ExpressionLanguage,
            RequiresUserInteraction = projectWorkItem.RequiresUserInteraction,
            SupportsPersistence = projectWorkItem.SupportsPersistence,
            HasModernBehavior = projectWorkItem.HasModernBehavior,
            EntryPointName = projectWorkItem.EntryPoint?.MakeRelative(projectWorkItem.Directory).EnforcePrimaryDirectorySeparator(),
            ProjectFilePath = projectWorkItem.Path.MakeRelative(projectWorkItem.Directory).EnforcePrimaryDirectorySeparator(),
            ExceptionHandlerWorkflowName = projectWorkItem.ExceptionHandlerWorkflow.EnforcePrimaryDirectorySeparator(),
            EntryPoints = projectWorkItem.EntryPoints.Select(ep => ep.EnforcePrimaryDirectorySeparator()).ToHashSet(StringComparer.OrdinalIgnoreCase),
            IgnoredFiles = projectWorkItem.IgnoredFiles.Select(f => f.EnforcePrimaryDirectorySeparator()).ToHashSet(StringComparer.OrdinalIgnoreCase),
            TestCases = projectWorkItem.TestCases.Select(f => f.EnforcePrimaryDirectorySeparator())
                .ToHashSet(StringComparer.OrdinalIgnoreCase),
            FileTemplates = projectWorkItem.Templates.Select(f => f.Path.EnforcePrimaryDirectorySeparator()).ToHashSet(StringComparer.OrdinalIgnoreCase),
            Templates = projectWorkItem.Templates.Select(t =>
            {
                // Path is reassigned on the template element before it enters the set. That set
                // uses the element type's default equality, not the case-insensitive comparer used
                // for FileTemplates.
                t.Path = t.Path.EnforcePrimaryDirectorySeparator();
                return t;
            }).ToHashSet(),
            Tags = projectWorkItem.Tags.Select(tag => tag.ToString()).ToList(),
            AutomationHubIdeaUrl = projectWorkItem.AutomationHubIdeaUrl
        };

        // Without a context, ObjectBrowserSummary is left unset.
        var context = projectWorkItem.ObjectBrowserContext;
        if (context != null)
        {
            // RegisteredObjectBrowserDependencies reads summary.Dependencies, so this step must
            // follow the initializer that ran GetDependencies.
            summary.ObjectBrowserSummary = new ObjectBrowserSummary()
            {
                LibraryPaths = _objectBrowserService.GetDependenciesWithObjectBrowserElements(context.ObjectBrowserPackages, context.ProjectPackageMapping)
                .GetResult(),
                RegisteredObjectBrowserDependencies = _objectBrowserService.GetRegisteredObjectBrowserReferenceWithHighestVersion(summary.Dependencies, context.TopLevelDependencyMapping)
            };
        }
        return summary;
    }

    /// <summary>
    /// Merges package references and web services into one IDependency list. Assemblies are cast
    /// with as, so a collection that is not an IReadOnlyCollection&lt;string&gt; becomes null.
    /// </summary>
    private List<IDependency> GetDependencies(ProjectWorkItem projectWorkItem)
    {
        // A null PackageReferences leaves this null rather than empty, which the return statement
        // depends on.
        var packageReferences = projectWorkItem.PackageReferences?.Select(a => (IDependency) new PackageReferenceModel
        {
            Name = a.Name,
            FullPath = a.FullPath,
            Assemblies = a.Assemblies as IReadOnlyCollection<string>,
            Version = a.Version,
        });

        var services = projectWorkItem.WebServices?.Select(a => (IDependency) new WebServiceReferenceModel
        {
            Name = a.Name,
            Assemblies = a.Assemblies as IReadOnlyCollection<string>,
            WebDocumentUri = a.WebDocumentUri,
            WebServiceType = a.WebServiceType
        });

        // Union drops entries that compare equal. With 2 packages and null services the result has
        // 2 items; with null packages and 3 services it is the 3 services; with both null it is
        // null.
        return packageReferences?.Union(services ?? Enumerable.Empty<IDependency>())?.ToList() ?? services?.ToList();
    }
}
