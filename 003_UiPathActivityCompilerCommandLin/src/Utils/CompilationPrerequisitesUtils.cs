/*
 * Turns parsed run-verb options into the inputs of a compilation. One method maps them onto a
 * CompilationOptions object. The other runs, inside nested logging scopes, argument validation,
 * dependency loading, workflow list building and the loading of assemblies referenced by XAML, and
 * collects the results into one CompilationPrerequisites object. The list-building stage writes a
 * default root category back into the options, and the last stage reads the workflows gathered by
 * the stage before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.ActivityCompiler.Configuration;
using UiPath.ActivityCompiler.Logging;
using UiPath.ActivityCompiler.Preprocessing;
using UiPath.Packaging.E2ETracing;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Utils;

namespace UiPath.ActivityCompiler.CommandLine.Utils
{
    internal static class CompilationPrerequisitesUtils
    {
        public static CompilationOptions GenerateCompilationOptions(CommandLineOptions programArgs) 
        {
            // Mostly a one-to-one copy. The derived values are the working-directory flag, which
            // the 'no' option forces to false, the bindings flag, and ProjectNameOriginal, which
            // falls back to LibraryName, e.g. null with library "Lib" gives "Lib".
            return new CompilationOptions
            {
                LibraryName = programArgs.LibraryName,
                PathToCompile = programArgs.ProjectDirectory,
                OutputFolder = programArgs.OutputFolder,
                PrivateActivities = programArgs.PrivateActivities,
                NeedsCurrentWorkingDirectoryResolve = programArgs.NoNeedsCurrentWorkingDirectoryResolve ? false : programArgs.NeedsCurrentWorkingDirectoryResolve,
                Version = programArgs.Version,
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
                IsWebApp = programArgs.IsWebApp,
                SourceFiles = programArgs.SourceFiles,
                DebuggableSources = programArgs.DebuggableSources,
                TemporarySourceFilesFolder = programArgs.TemporarySourceFilesFolder,
                ProjectDirectory = programArgs.ProjectDirectory,
                OutOfBandReferences = programArgs.OutOfBandReferences,
                GenerateBindings = ShouldGenerateBindings(programArgs),
                GenerateSourcesForDebug = programArgs.GenerateSourcesForDebug,
                CompileLongStringsToResources = programArgs.CompileLongStrigsToResources,
                CompileAllExpressionsToSingleAssembly = programArgs.CompileAllExpressionsToSingleAssembly,
                ProjectNameOriginal = programArgs.ProjectNameOriginal ?? programArgs.LibraryName
            };
        }

        /// <summary>
        /// Stages are chained in the order validation, dependency loading, list building and XAML
        /// dependency loading, and they share state through captured variables: the resolver, the
        /// loaded dependencies and the result that each stage fills in.
        /// </summary>
        public static CompilationPrerequisites EnsureCompilationPrerequisite(LoggingScope mainScope, CommandLineOptions programArgs)
        {
            using var tracer = E2ETracing.Tracer.TraceActivity();
            // Declared outside the try so the finally block can end the resolver even if a later
            // stage throws; it stays null if loading never started.
            AssemblyResolver assemblyResolver = null;
            var result = new CompilationPrerequisites();
            try
            {
                var dependencies = Enumerable.Empty<System.Reflection.Assembly>();
                LoggingManager.ExecutePreCompile(mainScope, compilerScope =>
                {
                    // validator scope
                    LoggingManager.ExecuteValidateArguments(compilerScope, (validatorScope) =>
                    {
                        ArgumentsValidator.ValidateArguments(validatorScope, programArgs);
                    })
                    // load dependencies scope 
                    .ExecuteLoadDependencies((loadDependenciesScope) =>
                    {
                        using var tracer = E2ETracing.Tracer.TraceActivity("Compile.ExecuteLoadDependencies");
                        // Tracing is suppressed while dependencies load, inside the traced
                        // activity opened just before.
                        using var blocker = SuppressTracing.Suppress();
                        // The resolver is also kept as the result's resolver context, so it
                        // outlives this stage.
                        assemblyResolver = new AssemblyResolver(loadDependenciesScope, programArgs.UseCompilerV3);
                        dependencies = assemblyResolver.LoadDependencies(programArgs.Dependencies);
                        result.ResolverContext = assemblyResolver;
                        result.AddFixedAssemblyRange(dependencies);
                        // Ended before references are resolved and loaded; the finally block calls
                        // End again on the same resolver.
                        assemblyResolver.End();
                        AssemblyUtils.ResolveReferencesAndLoad(dependencies);
                    })
                    // xaml list builder scope
                    .ExecuteXamlListBuilder((listBuilderScope) =>
                    {
                        using var tracer = E2ETracing.Tracer.TraceActivity("Compile.ExecuteXamlListBuilder");
                        // A blank or whitespace root category is replaced by the library name,
                        // e.g. "" with library "Lib" becomes "Lib". The assignment changes the
                        // caller's options object.
                        if (string.IsNullOrWhiteSpace(programArgs.ActivitiesRootCategory))
                        {
                            programArgs.ActivitiesRootCategory = programArgs.LibraryName;
                        }

                        var workflowInvokeListBuilder = new WorkflowInvokeListBuilder(programArgs.ProjectDirectory,
                            programArgs.LibraryName,
                            programArgs.ActivitiesRootCategory,
                            new System.Xaml.XamlSchemaContext(),
                            programArgs.PrivateActivities.ToArray(),
                            programArgs.EnableRunInIsolationWorkflows,
                            programArgs.InvokeWorkflowProcessing);

                        if (programArgs.EmbedMapperFunction)
                        {
                            // With the mapper function embedded, split compilation turns both
                            // library flags off and the source files go to the builder; e.g. split
                            // enabled gives false, false.
                            var isLibraryProject = !programArgs.EnableSplitCompilation;
                            result.AddMapperEntries(workflowInvokeListBuilder.BuildList(
                                listBuilderScope,
                                programArgs.MapperEntries,
                                programArgs.SourceFiles,
                                isLibraryProject,
                                isLibraryProject));
                            result.AddWorkflowsToCompile(workflowInvokeListBuilder.BuildList(
                                listBuilderScope,
                                programArgs.WorkflowsToCompile,
                                programArgs.SourceFiles,
                                isLibraryProject,
                                isLibraryProject));
                        }
                        else
                        {
                            // Without the embedded mapper function, no source files are passed and
                            // both flags are always true, whatever split compilation says.
                            result.AddMapperEntries(workflowInvokeListBuilder.BuildList(
                                listBuilderScope,
                                programArgs.MapperEntries,
                                Enumerable.Empty<string>(),
                                true,
                                true));
                            result.AddWorkflowsToCompile(workflowInvokeListBuilder.BuildList(
                                listBuilderScope,
                                programArgs.WorkflowsToCompile,
                                Enumerable.Empty<string>(),
                                true,
                                true));
                        }
                    })
                    // load xaml dependencies scope
                    .ExecuteLoadXamlDependencies((loadXamlDependenciesScope) =>
                    {
                        using var tracer = E2ETracing.Tracer.TraceActivity("Compile.ExecuteLoadXamlDependencies");
                        // The assembly array is captured once, and names are computed lazily each
                        // time Contains runs, so assemblies loaded afterwards are not in it.
                        var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name);
                        // Relies on the WorkflowsToCompile list filled by the list-building stage;
                        // only referenced names that are not already loaded are attempted.
                        AssemblyUtils.TryLoadAssembliesWithPartialName(GetAssemblyReferencesFromXaml(result.WorkflowsToCompile).Where(a => !loadedAssemblies.Contains(a)));
                    });
                });
            }
            finally
            {
                // Ends the resolver when a stage throws after the resolver was created; otherwise
                // it repeats the End call made during loading.
                assemblyResolver?.End();
            }

            return result;
        }

        private static IEnumerable<string> GetAssemblyReferencesFromXaml(IEnumerable<WorkflowProcessor.Common.Interfaces.IWorkflowDocument> documents)
        {
            using var tracer = E2ETracing.Tracer.TraceActivity();
            // A set, so a reference shared by several workflows is returned once.
            var result = new HashSet<string>();
            foreach (var document in documents)
            {
                // Code source files have no XAML references to read and are skipped.
                if (CodeSourceParseUtil.IsCodeSourceFile(document.DocumentPath)) continue;

                // Takes the first matching element; the indexer yields null when the tag is
                // absent, so the null-conditional chain leaves nothing to read. The element's
                // first child is the collection, and that collection's first child is the first
                // reference.
                var assemblyReferences = document.Document.GetElementsByTagName("TextExpression.ReferencesForImplementation")[0]?.FirstChild?.FirstChild;
                // Walks the siblings so each reference's text is one assembly name, e.g.
                // references System and System.Core add those two names.
                while (assemblyReferences != null)
                {
                    result.Add(assemblyReferences.InnerText);
                    assemblyReferences = assemblyReferences.NextSibling;
                }
            }
            return result.ToList();
        }

        /// <summary>
        /// All four must hold: a non-empty path, the v2 compiler, an embedded mapper function and
        /// no split compilation.
        /// </summary>
        private static bool ShouldGenerateBindings(CommandLineOptions programArgs)
        {
            return !string.IsNullOrEmpty(programArgs.BindingsFilePath) &&
                   !programArgs.UseCompilerV3 &&
                   programArgs.EmbedMapperFunction &&
                   !programArgs.EnableSplitCompilation;
        }
    }
}
