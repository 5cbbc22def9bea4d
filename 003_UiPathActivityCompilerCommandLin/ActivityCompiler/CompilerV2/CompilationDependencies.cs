using System.Collections.Generic;
using System.Reflection;
using UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityCompiler.CompilerV2
{
    /// <summary>
    /// The inputs of one compilation: the options, the assemblies to compile against (by short name),
    /// the workflows the mapper lists, the workflows to compile and the bindings to generate code for.
    /// </summary>
    public class CompilationDependencies
    {
        public CompilationDependencies(CompilationOptions options,
            IReadOnlyDictionary<string, Assembly> fixedAssemblies,
            IEnumerable<IWorkflowDocument> mapperEntries,
            IEnumerable<IWorkflowDocument> workflowsToCompile,
            IReadOnlyCollection<WorkflowBindings> bindings)
        {
            Options = options;
            FixedAssemblies = fixedAssemblies;
            MapperEntries = mapperEntries;
            WorkflowsToCompile = workflowsToCompile;
            Bindings = bindings;
        }

        public CompilationOptions Options { get; }
        public IReadOnlyDictionary<string, Assembly> FixedAssemblies { get; }
        public IEnumerable<IWorkflowDocument> MapperEntries { get; }
        public IEnumerable<IWorkflowDocument> WorkflowsToCompile { get; }
        public IReadOnlyCollection<WorkflowBindings> Bindings { get; }
    }
}
