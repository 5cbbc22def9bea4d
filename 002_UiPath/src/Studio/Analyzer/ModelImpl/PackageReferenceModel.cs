/*
 * Settable package reference record holding version, name, full path and assemblies; only
 * Assemblies starts non-null, as an empty list.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl;

internal sealed class PackageReferenceModel : IPackageReference
{
    public string Version { get; set; }

    public string Name { get; set; }

    public string FullPath { get; set; }

    public IReadOnlyCollection<string> Assemblies { get; set; } = new List<string>();
}
