/*
 * Runs one preprocessing pass driven by an options file. Run reads the settings and stops if there
 * are no template merge requests and no code generation requests. Otherwise it loads
 * prerequisites, then hands merge requests to the workflow generator and code requests to the code
 * generator. Loading sets the target framework and cultures, loads dependency assemblies, and
 * turns raw merge requests into document requests. It then loads any assemblies named in those
 * documents' XAML that the AppDomain does not already hold. The nested classes dedupe documents by
 * path and collect the two request lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading;
using UiPath.ActivityPreprocessor.CommandLine.Interfaces;
using UiPath.ActivityPreprocessor.CommandLine.Options;
using UiPath.ActivityPreprocessor.Interfaces;
using UiPath.ActivityPreprocessor.Logging;
using UiPath.ActivityPreprocessor.Options;
using UiPath.ActivityPreprocessor.Utils;
using UiPath.Packaging.E2ETracing;
using UiPath.Shared.Extensions;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.Studio.Workflow.Shared.ExecutionTemplates;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;
using UiPath.WorkflowProcessor.Common.Utils;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;

namespace UiPath.ActivityPreprocessor.CommandLine;

public class ActivityPreprocessor : IActivityPreprocessor
{
    private readonly IExecutionTemplateWorkflowGenerator _workflowGenerator;
    private readonly ICodeGenerator _codeGenerator;
    private readonly IFileSystem _fileSystem;

    public ActivityPreprocessor(
        IExecutionTemplateWorkflowGenerator workflowGenerator,
        ICodeGenerator codeGenerator,
        IFileSystem fileSystem)
    {
        _workflowGenerator = workflowGenerator;
        _codeGenerator = codeGenerator;
        _fileSystem = fileSystem;
    }

    public void Run(LoggingScope parentScope, FileOptions opts)
    {
        LoggingManager.ExecutePreprocessor(
            parentScope,
            innerScope =>
            {
                // The command-line argument only points at this file; the file itself supplies
                // project directory, name, language, dependencies and both request lists.
                var programArgs = SettingsFileReader.ReadFile<PreprocessorOptions>(opts.OptionsFile, _fileSystem);
                if (!programArgs.MergeRequests.Any() && !programArgs.CodeGenerationRequests.Any())
                {
                    return;
                }

                var prerequisites = LoadPrerequisites(innerScope, programArgs);

                // Merge generation runs before code generation, and each runs only when its
                // prerequisite list is non-empty.
                if (prerequisites.MergeRequests.Any())
                {
                    _workflowGenerator.Generate(innerScope, programArgs.ProjectDirectory, prerequisites.MergeRequests);
                }

                if (prerequisites.CodeGenerationRequests.Any())
                {
                    // The namespace for generated code comes from the project name via
                    // GenerateValidNamespace; output goes under the project directory.
                    _codeGenerator.Generate(innerScope,
                        prerequisites.CodeGenerationRequests,
                        CodeSourceParseUtil.GenerateValidNamespace(programArgs.ProjectName),
                        programArgs.ProjectDirectory);
                }
            });
    }

    /// <summary>
    /// Builds both request lists. Only the thread UI culture is restored in finally; the current
    /// and default thread cultures remain invariant after this returns.
    /// </summary>
    private static PreprocessorPrerequisite LoadPrerequisites(LoggingScope mainScope, PreprocessorOptions programArgs)
    {
        var assemblyResolver = default(AssemblyResolver);
        var result = new PreprocessorPrerequisite();
        // Captured for the restore; overriddenCulture stays null when no culture code is given,
        // which makes the finally block skip the restore.
        var currentCulture = Thread.CurrentThread.CurrentUICulture;
        CultureInfo overriddenCulture = null;

        try
        {
            // Global setting assigned before any assembly loading, and it persists past this call.
            GlobalSettings.TargetFramework = programArgs.TargetFramework;

            if (!string.IsNullOrEmpty(programArgs.UICultureCode))
            {
                Thread.CurrentThread.CurrentUICulture = overriddenCulture = new CultureInfo(programArgs.UICultureCode);
            }
            
            // Formatting culture is pinned to invariant for this thread and for threads created
            // later, regardless of the UI culture chosen above.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            var dependencies = Enumerable.Empty<Assembly>();
            LoggingManager.ExecuteLoadStep(mainScope, loadScope =>
            {
                // Runs as the last step, after the workflows are loaded into result, so it can
                // read their XAML.
                void LoadXamlDependenciesScope(LoggingScope loadXamlDependenciesScope)
                {
                    // Deferred query: it is re-enumerated on each Contains check, so it reflects
                    // the assemblies loaded up to that moment.
                    var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name);

                    // Workflows and their non-null templates are merged and deduplicated by
                    // absolute path, so a template shared by two requests is scanned once.
                    AssemblyUtils.TryLoadAssembliesWithPartialName(GetAssemblyReferencesFromXaml(
                            result.MergeRequests
                                .Select(r => r.Workflow)
                                .Union(result.MergeRequests
                                    .Select(r => r.Template)
                                    .Where(t => t != null))
                                .Distinct(WorkflowDocumentComparer.Instance))
                        .Where(a => !loadedAssemblies.Contains(a)));
                }

                // The innermost call, evaluated first, carries the dependency-loading step; its
                // result is passed into the workflow-loading call, whose result goes to the
                // XAML-dependency call.
                LoggingManager.ExecuteLoadWorkflowDependencies(
                    LoggingManager.ExecuteLoadWorkflows(
                        LoggingManager.ExecuteLoadProjectDependencies(loadScope, loadDependenciesScope =>
                        {
                            // The resolver is created with dependency JSON generation enabled and
                            // is ended right after the listed dependencies are loaded.
                            assemblyResolver = new AssemblyResolver(loadDependenciesScope, generateDependenciesJson: true);
                            dependencies = assemblyResolver.LoadDependencies(programArgs.Dependencies);
                            assemblyResolver.End();

                            using (SuppressTracing.Suppress("LoadPrerequisites"))
                                AssemblyUtils.ResolveReferencesAndLoad(dependencies);
                        }),
                        loaderScope =>
                        {
                            // The factory turns each raw merge request into a
                            // DocumentTemplateMergeRequest using a document loader for the project
                            // directory and name plus the project language; ToList forces this
                            // inside the current logging step.
                            var loader = new WorkflowDocumentPreprocessor(programArgs.ProjectDirectory, programArgs.ProjectName);
                            var factory = new DocumentTemplateMergeRequestFactory(programArgs.Language, loader, loadScope);

                            result.AddWorkflowDocumentRange(programArgs.MergeRequests.Select(factory.Create).ToList());
                        }),
                    LoadXamlDependenciesScope);
            });

            // Code requests need no loading and are added as given; a null list counts as empty.
            result.AddCodeDocumentRange(programArgs.CodeGenerationRequests ?? new List<CodeGenerationRequest>());
            return result;
        }
        finally
        {
            if (overriddenCulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = currentCulture;
            }

            // End is called here as well, so the resolver is ended even when LoadDependencies
            // throws before the inline End call.
            assemblyResolver?.End();
        }
    }

    /// <summary>
    /// For each XAML document, takes the first ReferencesForImplementation element and walks the
    /// siblings under its first grandchild, collecting their text. Code source files are skipped,
    /// and a missing element gives no references. For example, entries A, B and A yield A and B,
    /// because the HashSet drops the duplicate.
    /// </summary>
    private static IEnumerable<string> GetAssemblyReferencesFromXaml(IEnumerable<IWorkflowDocument> documents)
    {
        var references = new HashSet<string>();
        foreach (var document in documents)
        {
            if (CodeSourceParseUtil.IsCodeSourceFile(document.DocumentPath))
            {
                continue;
            }

            var assemblyReferences = document.Document.GetElementsByTagName("TextExpression.ReferencesForImplementation")[0]?.FirstChild?.FirstChild;
            for (var referenceNode = assemblyReferences; referenceNode != null; referenceNode = referenceNode.NextSibling)
            {
                references.Add(referenceNode.InnerText);
            }
        }

        return references.ToList();
    }

    private sealed class WorkflowDocumentComparer : IEqualityComparer<IWorkflowDocument>
    {
        /// <summary>
        /// Each access returns a new comparer.
        /// </summary>
        public static WorkflowDocumentComparer Instance => new WorkflowDocumentComparer();

        private WorkflowDocumentComparer()
        {
        }

        public bool Equals(IWorkflowDocument x, IWorkflowDocument y)
        {
            // Two documents are equal when IsPathEqual matches their absolute paths; the hash
            // below is the path string's own hash code.
            return x.DocumentAbsolutePath.IsPathEqual(y.DocumentAbsolutePath);
        }

        public int GetHashCode(IWorkflowDocument obj)
        {
            return obj.DocumentAbsolutePath.GetHashCode();
        }
    }

    /// <summary>
    /// Collects the loaded merge requests and the code requests and exposes both as collections for
    /// Run.
    /// </summary>
    private sealed class PreprocessorPrerequisite
    {
        private readonly List<DocumentTemplateMergeRequest> _mergeRequests = new List<DocumentTemplateMergeRequest>();
        private readonly List<CodeGenerationRequest> _codeGenerationRequests = new List<CodeGenerationRequest>();

        public ICollection<DocumentTemplateMergeRequest> MergeRequests => _mergeRequests;
        public ICollection<CodeGenerationRequest> CodeGenerationRequests => _codeGenerationRequests;

        internal void AddWorkflowDocumentRange(List<DocumentTemplateMergeRequest> mergeRequests)
        {
            _mergeRequests.AddRange(mergeRequests);
        }

        internal void AddCodeDocumentRange(IEnumerable<CodeGenerationRequest> codeGenerationRequests)
        {
            _codeGenerationRequests.AddRange(codeGenerationRequests);
        }
    }
}
