/*
 * Holds facts gathered about one project as settable properties that analyzer rules can inspect.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Activities.Api.Analyzer.InspectionObjects;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    /// <summary>
    /// An inspection object representing some study-gathered information of a project.
    /// </summary>
    internal class ProjectSummary : IProjectSummary
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// Collections start empty rather than null, so readers can enumerate them before anything
        /// is assigned, and each setter replaces the whole collection.
        /// </summary>
        public IReadOnlyCollection<string> FileNames { get; set; } = new HashSet<string>();

        /// <summary>
        /// The default here is a list, unlike the set-backed defaults of the name collections.
        /// </summary>
        public IReadOnlyCollection<IDependency> Dependencies { get; set; } = new List<IDependency>();

        public IReadOnlyCollection<string> EntryPoints { get; set; } = new HashSet<string>();

        public IReadOnlyCollection<string> IgnoredFiles { get; set; } = new HashSet<string>();

        public IReadOnlyCollection<string> TestCases { get; set; } = new HashSet<string>();

        public IReadOnlyCollection<string> FileTemplates { get; set; } = new HashSet<string>();

        public IReadOnlyCollection<ITemplateModel> Templates { get; set; } = new HashSet<ITemplateModel>();

        /// <summary>
        /// Starts as an empty ObjectBrowserSummary instance instead of null.
        /// </summary>
        public IObjectBrowserSummary ObjectBrowserSummary { get; set; } = new ObjectBrowserSummary();

        public IReadOnlyCollection<string> Tags { get; set; } = new HashSet<string>();

        /// <summary>
        /// The string and flag properties have no initializer, so the strings stay null and the
        /// flags false until they are set.
        /// </summary>
        public string ProjectOutputType { get; set; }

        public string ProjectProfileType { get; set; }

        public string ExpressionLanguage { get; set; }

        public bool RequiresUserInteraction { get; set; }

        public bool SupportsPersistence { get; set; }

        public bool HasModernBehavior { get; set; }

        public string EntryPointName { get; set; }

        public string ProjectFilePath { get; set; }

        public string ExceptionHandlerWorkflowName { get; set; }

        public string Directory { get; set; }

        public string AutomationHubIdeaUrl { get; set; }
    }
}
