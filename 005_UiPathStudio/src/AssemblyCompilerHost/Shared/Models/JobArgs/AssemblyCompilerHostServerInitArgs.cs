/*
 * Serializable input for a repair: project path, assembly paths, packages, UI culture name and an
 * initiator string.
 */
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;

[Serializable]
public sealed class AssemblyCompilerHostServerInitArgs
{
    public string ProjectPath { get; set; }
    public string[] Assemblies { get; set; }
    public ProjectPackage[] Packages { get; set; }
    public string UiCultureName { get; set; }
    public string InitiatedBy { get; set; }
}
