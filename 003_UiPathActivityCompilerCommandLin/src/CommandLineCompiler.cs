/*
 * Runs one compilation request from parsed options, reading them from a settings file when needed.
 * `RunCompiler` switches the thread to invariant formatting for the length of the run, and
 * `ExecuteCompilation` gathers prerequisites, options and optional bindings into a
 * `CompilationDependencies` bundle for the injected `ICompiler`. Depending on the options, the run
 * either only writes generated sources, or compiles the source files and writes the assembly. When
 * workflow mapper entries exist, it also compiles the workflows against the fixed assemblies,
 * including a freshly built assembly if there was one. Culture changes are undone when
 * `CultureContext` is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Xaml;
using UiPath.ActivityCompiler.CommandLine.Bindings;
using UiPath.ActivityCompiler.CommandLine.Interfaces;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.ActivityCompiler.CommandLine.Utils;
using UiPath.ActivityCompiler.CompilerV2;
using UiPath.ActivityCompiler.Interfaces;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.ActivityCompiler.CommandLine;

public class CommandLineCompiler : ICommandLineCompiler
{
    private readonly IFileSystem _fileSystem;
    private readonly ICompiler _compiler;

    public CommandLineCompiler(IFileSystem fileSystem,
        ICompiler compiler)
    {
        _fileSystem = fileSystem;
        _compiler = compiler;
    }

    /// <summary>
    /// Entry for the settings-file mode: options come from the file named by `opts.OptionsFile`
    /// rather than from command-line switches.
    /// </summary>
    public void RunCompilerWithFile(LoggingScope parentScope, StudioOptions opts)
    {
        var options = SettingsFileReader.ReadFile<CommandLineOptions>(opts.OptionsFile, _fileSystem);

        // A settings file may omit any of these lists; each missing one becomes an empty array so
        // later steps can enumerate it without null checks.
        options.SourceFiles ??= Array.Empty<string>();
        options.Dependencies ??= Array.Empty<string>();
        options.PrivateActivities ??= Array.Empty<string>();
        options.MapperEntries ??= Array.Empty<string>();
        options.WorkflowsToCompile ??= Array.Empty<string>();
        options.OutOfBandReferences ??= Array.Empty<string>();

        RunCompiler(parentScope, options);
    }

    public void RunCompiler(LoggingScope loggingScope, CommandLineOptions programArgs)
    {
        // The `using` declaration keeps the culture override until the method returns, including
        // when compilation throws.
        using var cultureContext = new CultureContext(programArgs.UICultureCode);
        ExecuteCompilation(loggingScope, programArgs);
    }

    private void ExecuteCompilation(LoggingScope loggingScope, CommandLineOptions programArgs)
    {
        // Prerequisites (fixed assemblies, mapper entries, workflows, resolver) are gathered
        // before the options, and later steps read from both.
        var compilationPrerequisites = CompilationPrerequisitesUtils.EnsureCompilationPrerequisite(loggingScope, programArgs);
        var compilationOptions = CompilationPrerequisitesUtils.GenerateCompilationOptions(programArgs);
        // Bindings are loaded only when `GenerateBindings` is on. If loading fails, the helper
        // turns that flag off and returns an empty collection, so the run goes on without
        // bindings.
        var activeBindings = compilationOptions.GenerateBindings ? GetBindingsOrDisableOnFailure(loggingScope, programArgs.BindingsFilePath, compilationOptions) : Array.Empty<UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings.WorkflowBindings>();

        var compilationDependencies = new CompilationDependencies(compilationOptions,
            compilationPrerequisites.FixedAssemblies,
            compilationPrerequisites.MapperEntries,
            compilationPrerequisites.WorkflowsToCompile,
            activeBindings);

        // Source-generation mode writes the generated code to the output folder and stops; no
        // assembly is built or loaded.
        if (programArgs.GenerateSources)
        {
            var generatedSources = _compiler.GenerateSources(
                loggingScope,
                compilationDependencies);

            _compiler.SourceWriter(loggingScope, compilationOptions.OutputFolder, generatedSources);

            return;
        }

        // Reflection inside the block resolves types through the resolver's load context, so
        // dependency assemblies load there instead of the default context.
        var context = compilationPrerequisites.ResolverContext.GetAssemblyLoadContext();

        using (context.EnterContextualReflection())
        {
            // `SourceFiles` is still checked for null here because options passed straight to
            // `RunCompiler` skip the defaults applied in `RunCompilerWithFile`.
            if ((compilationOptions.SourceFiles ?? Array.Empty<string>()).Any())
            {
                var compiledAssembly = _compiler.CompileSources(
                    loggingScope,
                    compilationDependencies
                );

                _compiler.AssemblyWriter(loggingScope, compiledAssembly);

                // Mapper entries may refer to types in the assembly just built, so it must be
                // loaded before the workflows are compiled.
                if (compilationPrerequisites.MapperEntries.Any())
                {
                    // Only the first compiled result is loaded. It is added under its short name,
                    // replacing any fixed assembly with the same name.
                    var asmPath = compiledAssembly.First().AssemblyFilePath;
                    var asm = context.LoadFromAssemblyPath(asmPath);

                    compilationPrerequisites.AddFixedAssemblyRange(new[] { asm });

                    // The bundle is rebuilt from the updated fixed-assembly set so the workflow
                    // compile sees the new assembly.
                    compilationDependencies = new CompilationDependencies(compilationOptions,
                        compilationPrerequisites.FixedAssemblies,
                        compilationPrerequisites.MapperEntries,
                        compilationPrerequisites.WorkflowsToCompile,
                        activeBindings);

                    _compiler.Compile(loggingScope, compilationDependencies);
                }

                return;
            }

            // With no source files, only workflow compilation remains, and it runs only when there
            // are mapper entries; otherwise the run does nothing.
            if (compilationPrerequisites.MapperEntries.Any())
            {
                _compiler.Compile(loggingScope, compilationDependencies);
            }
        }
    }

    /// <summary>
    /// Returns the deserialized bindings, or on any exception logs the error, clears
    /// `options.GenerateBindings` and returns an empty list, so a bad or missing bindings file does
    /// not stop the run.
    /// </summary>
    private IReadOnlyCollection<UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings.WorkflowBindings> GetBindingsOrDisableOnFailure(LoggingScope loggingScope, string? bindingsFilePath, CompilationOptions options)
    {
        try
        {
            return new BindingsDeserializer(_fileSystem).DeserializeFromPath(bindingsFilePath);
        }
        catch (Exception e)
        {
            var msg = "Failed to obtain bindings required for the compilation process." + Environment.NewLine
                + "Disabled bindings code generation." + Environment.NewLine
                + e.Message;

            loggingScope.Logger.WriteError(msg);
            options.GenerateBindings = false;
        }

        return new List<UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings.WorkflowBindings>();
    }

    /// <summary>
    /// Sets the thread's formatting culture to invariant and optionally sets a requested UI
    /// culture. `Dispose` puts both back.
    /// </summary>
    private class CultureContext : IDisposable
    {
        private readonly CultureInfo _initialUICulture;
        private readonly CultureInfo _initialCulture;
        private readonly CultureInfo? _invokerCultureInfo;

        public CultureContext(string? uiCultureCode)
        {
            // Save current user thread UICulture and Culture info to be restored on code exit
            _initialUICulture = Thread.CurrentThread.CurrentUICulture;
            _initialCulture = Thread.CurrentThread.CurrentCulture;

            // Only enforce UI culture port if provided
            if (!string.IsNullOrEmpty(uiCultureCode))
            {
                // Try enforcing UI Culture localization
                // Any misspelling or faulty culture code will lead to not proceeding of the set with it
                try
                {
                    // An unknown code throws `CultureNotFoundException` before
                    // `_invokerCultureInfo` is assigned, so the UI culture stays as it was and
                    // `Dispose` will not touch it.
                    _invokerCultureInfo = new CultureInfo(uiCultureCode);
                    Thread.CurrentThread.CurrentUICulture = _invokerCultureInfo;
                    // Also setting the default makes threads created later use the requested UI
                    // culture.
                    CultureInfo.DefaultThreadCurrentUICulture = _invokerCultureInfo;
                }
                catch (CultureNotFoundException)
                {
                }
            }

            // Enforce invariant culture across the code to ensure proper serialization/deserialization
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // The default is set as well, so threads started during compilation also format
            // numbers and dates invariantly.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            // UI Culture (if modified) will be reported to user's set
            if (_invokerCultureInfo != null)
            {
                // The UI culture is restored only when it was actually changed; a missing or
                // invalid code leaves it alone.
                Thread.CurrentThread.CurrentUICulture = _initialUICulture;
                CultureInfo.DefaultThreadCurrentUICulture = _initialUICulture;
            }

            // Always resume to user's set Culture
            Thread.CurrentThread.CurrentCulture = _initialCulture;
            // The process default is set to the thread's saved culture, not to whatever default
            // existed before.
            CultureInfo.DefaultThreadCurrentCulture = _initialCulture;
        }
    }
}
