/*
 * Mutable holder for an object browser summary: a local-source flag, library paths and two
 * dependency lists, with each collection defaulting to an empty array instead of null.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl;

public sealed class ObjectBrowserSummary : IObjectBrowserSummary
{
    public bool HasObjectsInLocalSource { get; set; }

    public IReadOnlyCollection<string> LibraryPaths { get; set; } = Array.Empty<string>();

    public IReadOnlyCollection<IDependency> ClientDependencies { get; set; } = Array.Empty<IDependency>();

    public IReadOnlyCollection<IDependency> RegisteredObjectBrowserDependencies { get; set; } = Array.Empty<IDependency>();
}
