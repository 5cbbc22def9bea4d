/*
 * Declares assembly loading for analysis. It can load assemblies from path strings or from
 * assembly names, and resolve a name to an assembly. It also lists rule and workflow assembly
 * references, and registers default metadata for a profile key.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Activities.Expressions;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    public interface IAssemblyLoader
    {
        void EnableBinResolver();
        void LoadAssemblies(string[] assemblies);
        void LoadAssemblies(IEnumerable<AssemblyName> assemblies);
        IList<AssemblyReference> GetRuleAssemblies();
        IList<AssemblyReference> GetWorkflowAssemblies();
        Assembly ResolveAssembly(AssemblyName assemblyName);
        void RegisterDefaultMetadata(string profileKey);
    }
}
