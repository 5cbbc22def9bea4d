/*
 * Holds the inputs a compilation needs: a short-name-keyed map of fixed assemblies, the workflow
 * documents to map and compile, and the assembly resolver whose load context is used during
 * compilation. The public properties expose the private collections directly, so anything added
 * later is visible through them.
 */
using System.Collections.Generic;
using System.Reflection;
using UiPath.Shared;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityCompiler.CommandLine
{
    internal class CompilationPrerequisites
    {
        public IReadOnlyDictionary<string, Assembly> FixedAssemblies => _fixedAssemblies;
        public IEnumerable<IWorkflowDocument> MapperEntries => _mapperEntries;
        public IEnumerable<IWorkflowDocument> WorkflowsToCompile => _workflowsToCompile;
        public UiPath.WorkflowProcessor.CommandLine.Common.Utils.AssemblyResolver ResolverContext { get; set; }

        /// <summary>
        /// Null assemblies are skipped. An assembly whose short name is already present replaces
        /// the earlier entry instead of throwing.
        /// </summary>
        public void AddFixedAssemblyRange(IEnumerable<Assembly> assemblies)
        {
            foreach (var asm in assemblies)
            {
                if (asm is not null)
                {
                    _fixedAssemblies[asm.GetCachedShortName()] = asm;
                }
            }
        }

        /// <summary>
        /// Appends without checking for duplicates; adding the same document twice keeps both.
        /// </summary>
        public void AddWorkflowsToCompile(IEnumerable<IWorkflowDocument> workflowDocuments)
        {
            _workflowsToCompile.AddRange(workflowDocuments);
        }

        public void AddMapperEntries(IEnumerable<IWorkflowDocument> workflowDocuments)
        {
            _mapperEntries.AddRange(workflowDocuments);
        }

        private readonly List<IWorkflowDocument> _mapperEntries = new();
        private readonly List<IWorkflowDocument> _workflowsToCompile = new();
        private readonly Dictionary<string, Assembly> _fixedAssemblies = new();
    }
}
