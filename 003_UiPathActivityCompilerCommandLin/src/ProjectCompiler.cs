/*
 * Compiles a workflow project from CommandLineOptions. RunCompilerWithFile reads those options
 * from a settings file, replaces null arrays with empty ones, and hands them to RunCompiler.
 * RunCompiler first gathers prerequisites inside nested logging stages: it validates arguments,
 * loads dependency assemblies, builds the mapper and to-compile workflow lists, and loads
 * assemblies named in the XAML. It then maps the options to CompilationOptions and does one of
 * three things: only generates and writes sources; compiles source files and then, if mapper
 * entries exist, compiles workflows against the first written assembly; or, with no source files,
 * compiles workflows directly. A CompilationPrerequisite instance carries the state between these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading;

using CommandLine;

using UiPath.ActivityCompiler.CommandLine.Interfaces;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.ActivityCompiler.CommandLine.Utils;
using UiPath.ActivityCompiler.Logging;
using UiPath.ActivityCompiler.Preprocessing;
using UiPath.Shared;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Utils;

namespace UiPath.ActivityCompiler.CommandLine
{
    public class ProjectCompiler : IProjectCompiler
    {

        /// <summary>
        /// Holds what compilation needs: fixed assemblies, mapper entries and workflows to compile.
        /// EnsureCompilationPrerequisite fills it, and RunCompiler may add one more assembly after
        /// compiling sources.
        /// </summary>
        private sealed class CompilationPrerequisite
        {
            private readonly List<IWorkflowDocument> _mapperEntries = new();
            private readonly List<IWorkflowDocument> _workflowsToCompile = new();
            /// <summary>
            /// Keyed by GetCachedShortName, so a later assembly with the same short name replaces
            /// the earlier one.
            /// </summary>
            private readonly Dictionary<string, Assembly> _fixedAssemblies = new();

            public IReadOnlyDictionary<string, Assembly> FixedAssemblies => _fixedAssemblies;
            public IEnumerable<IWorkflowDocument> MapperEntries => _mapperEntries;
            public IEnumerable<IWorkflowDocument> WorkflowsToCompile => _workflowsToCompile;

            public void AddFixedAssemblyRange(IEnumerable<Assembly> assemblies)
            {
                // Null entries are skipped, and an entry whose short name is already present
                // overwrites it.
                foreach (var a in assemblies)
                    if (a != default)
                        _fixedAssemblies[a.GetCachedShortName()] = a;
            }

            public void AddWorkflowsToCompileRange(IEnumerable<IWorkflowDocument> workflowDocuments)
            {
                // Appends without deduplication; when one list is added both here and as mapper
                // entries, the two views hold the same documents.
                _workflowsToCompile.AddRange(workflowDocuments);
            }

            public void AddMapperEntries(IEnumerable<IWorkflowDocument> workflowDocuments)
            {
                _mapperEntries.AddRange(workflowDocuments);
            }
        }

        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// The injected IFileSystem is used to read the options file; null falls back to the real
        /// FileSystem.
        /// </summary>
        public ProjectCompiler(IFileSystem? fileSystem = default)
        {
            _fileSystem = fileSystem ?? new FileSystem();
        }

        public void RunCompilerWithFile(LoggingScope parentScope, StudioOptions opts)
        {
            // Array properties still null after reading are replaced with empty arrays, so later
            // code that enumerates them, such as PrivateActivities.ToArray(), never sees null.
            var programArgs = SettingsFileReader.ReadFile<CommandLineOptions>(opts.OptionsFile, _fileSystem);
            programArgs.SourceFiles ??= Array.Empty<string>();
            programArgs.Dependencies ??= Array.Empty<string>();
            programArgs.PrivateActivities ??= Array.Empty<string>();

            RunCompiler(parentScope, programArgs);
        }

        [ExcludeFromCodeCoverage]
        public void RunCompiler(LoggingScope loggingScope, CommandLineOptions programArgs)
        {
            // Prerequisites must run before the options are built: this call sets cultures, loads
            // dependencies, fills in ActivitiesRootCategory and builds the workflow lists that
            // CompilerOptions captures.
            var prerequisite = EnsureCompilationPrerequisite(loggingScope, programArgs);
            var compilationOptions = GenerateCompilationOptions(programArgs);
            var options = new CompilerOptions(compilationOptions, prerequisite.FixedAssemblies, prerequisite.MapperEntries, prerequisite.WorkflowsToCompile);

            // Generation mode writes the generated files to OutputFolder and returns; it writes no
            // assembly and compiles no workflows.
            if (programArgs.GenerateSources)
            {
                var generatedFiles = Compiler.GenerateSources(loggingScope, options);
                Compiler.SourceWriter(loggingScope, compilationOptions.OutputFolder, generatedFiles);
                return;
            }

            // With source files present, they are compiled and written first, and workflow
            // compilation follows only if mapper entries exist.
            if (options.SourceFiles.Any())
            {
                var compilation = Compiler.CompileSources(loggingScope, options);
                Compiler.AssemblyWriter(loggingScope, compilation);

                if (prerequisite.MapperEntries.Any())
                {
                    // Item1 of the first compilation result is loaded as an assembly path and
                    // added to the fixed assemblies, so the workflow compile can reference the
                    // types just built.
                    var firstAssemblyPath = compilation.First().Item1;
                    prerequisite.AddFixedAssemblyRange(new List<Assembly> {Assembly.LoadFrom(firstAssemblyPath)});
                    // A new CompilerOptions is built from the updated prerequisite before
                    // workflows are compiled.
                    options = new CompilerOptions(compilationOptions, prerequisite.FixedAssemblies, prerequisite.MapperEntries, prerequisite.WorkflowsToCompile);
                    Compiler.Compile(loggingScope, options);
                }
            }
            else if (prerequisite.MapperEntries.Any())
            {
                // No source files: workflows are compiled only when mapper entries exist; with
                // neither, the method does nothing.
                Compiler.Compile(loggingScope, options);
            }
        }

        /// <summary>
        /// Runs four logged stages in order: argument validation, dependency loading, workflow list
        /// building, and loading of assemblies referenced by the XAML. The UI culture is switched
        /// only for this call and restored in finally, but the current and default thread cultures
        /// stay invariant afterwards.
        /// </summary>
        private static CompilationPrerequisite EnsureCompilationPrerequisite(LoggingScope mainScope, CommandLineOptions programArgs)
        {
            var result = new CompilationPrerequisite();
            // Captured so the finally block can restore it.
            var currentCultureUI = Thread.CurrentThread.CurrentUICulture;
            CultureInfo? resourceCulture = default;
            AssemblyResolver? assemblyResolver = default;
            try
            {
                // Display validation and compilation messages in the requested UI culture
                if (!string.IsNullOrEmpty(programArgs.UICultureCode))
                    Thread.CurrentThread.CurrentUICulture = resourceCulture = new CultureInfo(programArgs.UICultureCode);

                // Use the invariant culture for all threads
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
                // Unlike the UI culture, these culture settings are not restored when the method
                // returns.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

                // Stays empty until the dependency stage assigns it.
                var dependencies = Enumerable.Empty<Assembly>();

                LoggingManager.ExecutePreCompile(mainScope, compilerScope => LoggingManager.ExecuteValidateArguments(compilerScope, validatorScope =>
                {
                    ArgumentsValidator.ValidateArguments(validatorScope, programArgs);
                }
                ).ExecuteLoadDependencies(loadDependenciesScope =>
                {
                    // Stored in the outer variable so the finally block also calls End on it,
                    // including when a later stage throws.
                    assemblyResolver = new AssemblyResolver(loadDependenciesScope, programArgs.UseCompilerV3);
                    dependencies = assemblyResolver.LoadDependencies(programArgs.Dependencies);
                    result.AddFixedAssemblyRange(dependencies);
                    assemblyResolver.End();
                    // Resolves and loads the references of the dependency assemblies after the
                    // resolver has ended.
                    AssemblyUtils.ResolveReferencesAndLoad(dependencies);
                }
                ).ExecuteXamlListBuilder(listBuilderScope =>
                {
                    // An empty or whitespace root category falls back to the library name. This
                    // changes programArgs itself, so GenerateCompilationOptions, which runs later,
                    // sees the fallback value.
                    if (string.IsNullOrWhiteSpace(programArgs.ActivitiesRootCategory))
                        programArgs.ActivitiesRootCategory = programArgs.LibraryName;

                    var builder = new WorkflowInvokeListBuilder(
                        programArgs.ProjectDirectory,
                        programArgs.LibraryName,
                        programArgs.ActivitiesRootCategory,
                        new System.Xaml.XamlSchemaContext(),
                        privateActivities: programArgs.PrivateActivities.ToArray(),
                        programArgs.EnableRunInIsolationWorkflows);

                    var embedMapperFunction = programArgs.EmbedMapperFunction;
                    // Order-insensitive comparison: mapper entries [b, a] and workflows [a, b]
                    // count as the same. Duplicates still matter, so [a, a] and [a] differ.
                    var workflowsToCompileAreSameAsMapperEntries = programArgs.MapperEntries.OrderBy(x => x).SequenceEqual(programArgs.WorkflowsToCompile.OrderBy(x => x));

                    // This condition and the next are mutually exclusive, so exactly one branch
                    // runs. When embedding is off, WorkflowsToCompile is ignored entirely.
                    if ((embedMapperFunction && workflowsToCompileAreSameAsMapperEntries) || (!embedMapperFunction))
                    {
                        //Build the list from MapperEntries only, use it for both, and make sure that pathToCompile = true
                        var entry = builder.BuildList(listBuilderScope, programArgs.MapperEntries, pathToCompileMapperEntries: true, pathToCompileWorkflows: true);
                        result.AddMapperEntries(entry);
                        result.AddWorkflowsToCompileRange(entry);
                    }

                    if (embedMapperFunction && !workflowsToCompileAreSameAsMapperEntries)
                    {
                        //Take from MapperEntries and WorkflowsToCompile, but make sure that pathToCompile = false
                        var entry = builder.BuildList(listBuilderScope, programArgs.MapperEntries, pathToCompileMapperEntries: false, pathToCompileWorkflows: false);
                        result.AddMapperEntries(entry);

                        // Built separately, so mapper entries and workflows to compile can hold
                        // different documents.
                        var workflowsToCompile = builder.BuildList(listBuilderScope, programArgs.WorkflowsToCompile, pathToCompileMapperEntries: false, pathToCompileWorkflows: false);
                        result.AddWorkflowsToCompileRange(workflowsToCompile);
                    }
                })
                .ExecuteLoadXamlDependencies(loadXamlDependenciesScope =>
                {
                    // A deferred query, so the loaded assembly names are re-read on each Contains
                    // check below.
                    var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name);
                    // Only assemblies named in the XAML that are not already loaded are passed on
                    // for partial-name loading.
                    AssemblyUtils.TryLoadAssembliesWithPartialName(GetAssemblyReferencesFromXaml(result.WorkflowsToCompile).Where(a => !loadedAssemblies.Contains(a)));
                })
                );

                return result;
            }
            finally
            {
                // restore original culture
                if (resourceCulture is not null)
                    Thread.CurrentThread.CurrentUICulture = currentCultureUI;

                // dispose resource resolver
                assemblyResolver?.End();
            }
        }

        /// <summary>
        /// Collects the distinct inner texts of the reference entries under the first
        /// TextExpression.ReferencesForImplementation element of each document. Every document must
        /// be an IWorkflow, or the cast throws.
        /// </summary>
        private static IEnumerable<string> GetAssemblyReferencesFromXaml(IEnumerable<IWorkflowDocument> documents)
        {
            var references = new HashSet<string>();
            foreach (var document in documents)
            {
                // The XmlNodeList indexer returns null when no such element exists, so that
                // document contributes nothing. The two FirstChild steps descend into the
                // container whose children are the reference entries.
                var assemblyRefDef =
                    ((IWorkflow)document).Document
                            .GetElementsByTagName("TextExpression.ReferencesForImplementation")[0]
                           ?.FirstChild
                           ?.FirstChild;

                // Walks siblings starting from the first entry. For example, entries System and
                // System.Core yield those two names, and the HashSet merges repeats across
                // documents.
                for (var property = assemblyRefDef; property != null; property = property.NextSibling)
                    references.Add(property.InnerText);
            }
            return references.ToList();
        }

        /// <summary>
        /// Copies the options field by field. PathToCompile and ProjectDirectory both get
        /// ProjectDirectory, and EnableSplitCompilation maps to SplitCompilation.
        /// </summary>
        private static CompilationOptions GenerateCompilationOptions(CommandLineOptions programArgs)
        {
            return new CompilationOptions
            {
                LibraryName = programArgs.LibraryName,
                PathToCompile = programArgs.ProjectDirectory,
                OutputFolder = programArgs.OutputFolder,
                Dependencies = programArgs.Dependencies,
                PrivateActivities = programArgs.PrivateActivities,
                Version = programArgs.Version,
                IncludeOriginalXaml = programArgs.IncludeOriginalXaml,
                NeedsCurrentWorkingDirectoryResolve = programArgs.NeedsCurrentWorkingDirectoryResolve,
                UICultureCode = programArgs.UICultureCode,
                ActivitiesRootCategory = programArgs.ActivitiesRootCategory,
                ExpressionLanguage = programArgs.ExpressionLanguage,
                IgnoreXamlViewNodes = programArgs.IgnoreXamlViewNodes,
                CompileExpressions = programArgs.CompileExpressions,
                EmbedMapperFunction = programArgs.EmbedMapperFunction,
                InvokeWorkflowProcessing = programArgs.InvokeWorkflowProcessing,
                ContentFolderRelativePath = programArgs.ContentFolderRelativePath,
                AddActivitiesMetadata = programArgs.AddActivitiesMetadata,
                SplitCompilation = programArgs.EnableSplitCompilation,
                ReadyToRun = programArgs.ReadyToRun,
                UseCompilerV3 = programArgs.UseCompilerV3,
                SourceFiles = programArgs.SourceFiles,
                DebuggableSources = programArgs.DebuggableSources,
                TemporarySourceFilesFolder = programArgs.TemporarySourceFilesFolder,
                ProjectDirectory = programArgs.ProjectDirectory,
                OutOfBandReferences = programArgs.OutOfBandReferences
            };
        }
    }
}
