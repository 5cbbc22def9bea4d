/*
 * Turns a project's workflows and coded sources into assemblies. For XAML workflows, Compile gets
 * the sources from GenerateSources and can dump them as text. It then adds a metadata resource,
 * emits one assembly or one per workflow through Emit, writes them with AssemblyWriter and returns
 * them. CompileSources emits the coded C# files as a single assembly but leaves the writing to the
 * caller. Emit throws on error diagnostics, and Compile emits every group before writing, so one
 * failing group means no assembly is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Text;
using UiPath.ActivityCompiler.Exceptions;
using UiPath.ActivityCompiler.Interfaces;
using UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.CompilerV2
{
    /// <summary>
    /// Compiles a project with the C# compiler: each XAML workflow becomes one class of the library
    /// <c>LibraryName</c> (version <c>Version</c>), and the coded sources compile into their own assembly,
    /// named <c>LibraryName</c> too when the project has no workflows, else <c>LibraryName.Coded</c>.
    /// References are the runtime's assemblies, the dependencies and the out-of-band references.
    /// </summary>
    public class Compiler : ICompiler
    {
        /// <summary>
        /// Appended to LibraryName both to name the coded assembly and to find that assembly among
        /// FixedAssemblies when building the mapper.
        /// </summary>
        internal const string CodedAssemblySuffix = ".Coded";
        /// <summary>
        /// Key of the assembly attribute source; in split mode each group gets its own copy of it.
        /// </summary>
        private const string AssemblyInfoFile = "AssemblyInfo.cs";
        /// <summary>
        /// The C# error for a name that does not exist in the current context; its presence picks
        /// the more specific exception in Emit.
        /// </summary>
        private const string NameDoesNotExistErrorId = "CS0103";

        private readonly IFileSystem _fileSystem;

        public Compiler(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public IReadOnlyDictionary<string, string> GenerateSources(LoggingScope scope, CompilationDependencies dependencies)
        {
            var options = dependencies.Options;
            // Mapper entries and workflows to compile are merged here, so a workflow in both lists
            // is read once.
            var workflows = ReadWorkflows(dependencies);
            var sources = new Dictionary<string, string> { [AssemblyInfoFile] = WorkflowSourceGenerator.AssemblyInfoSource(options) };
            foreach (var workflow in workflows)
            {
                // Bindings are matched on the normalized path, case-sensitively; with
                // GenerateBindings off, every class gets none.
                var bindings = options.GenerateBindings
                    ? dependencies.Bindings.Where(b => WorkflowSourceGenerator.NormalizePath(b.WorkflowPath) == workflow.DocumentPath).SelectMany(b => b.Bindings)
                    : Enumerable.Empty<Binding>();
                // Keyed by full class name plus .cs; a later workflow with the same full name
                // replaces the earlier source.
                sources[workflow.FullName + ".cs"] = WorkflowSourceGenerator.ClassSource(workflow, bindings);
            }

            // In split mode every source compiles alone, against references that do not include
            // the other workflow classes, so the mapper, which names them all, is left out.
            if (options.EmbedMapperFunction && !options.SplitCompilation)
            {
                sources["ActivityMapper.cs"] = WorkflowSourceGenerator.MapperSource(
                    CodeSourceParseUtil.GenerateValidNamespace(options.LibraryName), MapperEntries(dependencies, workflows));
            }

            // The count includes AssemblyInfo.cs and the mapper: three workflows with a mapper
            // give five sources.
            scope.Logger.WriteLine($"Generated {sources.Count} sources from {workflows.Count} workflows", Categories.Compilation);
            return sources;
        }

        public void SourceWriter(LoggingScope scope, string outputFolder, IReadOnlyDictionary<string, string> sources)
        {
            _fileSystem.Directory.CreateDirectory(outputFolder);
            foreach (var source in sources)
            {
                // Keys are used as file names under outputFolder, and existing files are
                // overwritten.
                _fileSystem.File.WriteAllText(Path.Combine(outputFolder, source.Key), source.Value);
                scope.Logger.WriteLine($"Wrote {source.Key}", Categories.Compilation);
            }
        }

        public IEnumerable<CompiledAssembly> CompileSources(LoggingScope scope, CompilationDependencies dependencies)
        {
            var options = dependencies.Options;
            // ProjectDirectory /p with src/A.cs gives /p/src/A.cs; Distinct drops a file listed
            // twice once resolved, so ToDictionary meets no duplicate key.
            var sources = options.SourceFiles
                .Select(f => Path.GetFullPath(Path.Combine(options.ProjectDirectory ?? string.Empty, f)))
                .Distinct()
                .ToDictionary(f => f, f => _fileSystem.File.ReadAllText(f));
            // Keyed by the bare file name, so it cannot clash with the full-path keys above.
            sources[AssemblyInfoFile] = WorkflowSourceGenerator.AssemblyInfoSource(options);
            // Any mapper entry, even one with no parsed document, is enough to switch to the
            // suffixed name.
            var name = dependencies.MapperEntries.Any() ? options.LibraryName + CodedAssemblySuffix : options.LibraryName;
            // The assembly comes back unwritten; pass it to AssemblyWriter to put it on disk.
            return new[] { Emit(scope, name, sources, Enumerable.Empty<ResourceDescription>(), dependencies) };
        }

        public void AssemblyWriter(LoggingScope scope, IEnumerable<CompiledAssembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                // The folder is created first because WriteAllBytes does not create directories.
                _fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(assembly.AssemblyFilePath));
                _fileSystem.File.WriteAllBytes(assembly.AssemblyFilePath, assembly.Image);
                if (assembly.Pdb != null)
                {
                    // Out/Lib.dll gets its symbols at Out/Lib.pdb.
                    _fileSystem.File.WriteAllBytes(Path.ChangeExtension(assembly.AssemblyFilePath, ".pdb"), assembly.Pdb);
                }

                scope.Logger.WriteLine($"Wrote {assembly.AssemblyFilePath}", Categories.Compilation);
            }
        }

        public IEnumerable<CompiledAssembly> Compile(LoggingScope scope, CompilationDependencies dependencies)
        {
            var options = dependencies.Options;
            var sources = GenerateSources(scope, dependencies);
            // Debug copies get a .txt extension: Ns.Main.cs is written as Ns.Main.txt, to
            // TemporarySourceFilesFolder or else OutputFolder.
            if (options.GenerateSourcesForDebug)
            {
                SourceWriter(scope, options.TemporarySourceFilesFolder ?? options.OutputFolder,
                    sources.ToDictionary(s => Path.ChangeExtension(s.Key, ".txt"), s => s.Value));
            }

            var resources = new List<ResourceDescription>();
            if (options.AddActivitiesMetadata && !options.SplitCompilation)
            {
                // The workflows are read again here; the JSON is embedded as a public resource,
                // and the factory gives a fresh stream over the same bytes on each call.
                var metadata = Encoding.UTF8.GetBytes(WorkflowSourceGenerator.MetadataJson(ReadWorkflows(dependencies)));
                resources.Add(new ResourceDescription(options.LibraryName + ".activities.json", () => new MemoryStream(metadata), true));
            }

            // Split compilation: each workflow in an assembly of its own, named after its class.
            var groups = options.SplitCompilation
                ? sources.Where(s => s.Key != AssemblyInfoFile).Select(s => (Name: Path.GetFileNameWithoutExtension(s.Key),
                    Sources: (IReadOnlyDictionary<string, string>)new Dictionary<string, string> { [s.Key] = s.Value, [AssemblyInfoFile] = sources[AssemblyInfoFile] }))
                : new[] { (Name: options.LibraryName, Sources: sources) };
            // Ns.Main.cs becomes assembly Ns.Main, and in that mode the resource list is empty;
            // ToList runs every Emit before anything is written.
            var assemblies = groups.Select(g => Emit(scope, g.Name, g.Sources, resources, dependencies)).ToList();
            AssemblyWriter(scope, assemblies);
            return assemblies;
        }

        private static List<WorkflowClass> ReadWorkflows(CompilationDependencies dependencies)
        {
            // Mapper entries come first, so on a repeated absolute path the mapper entry is the
            // one read; entries with no parsed document are dropped.
            return dependencies.MapperEntries.Concat(dependencies.WorkflowsToCompile)
                .Where(d => d.Document != null)
                .GroupBy(d => d.DocumentAbsolutePath).Select(g => g.First())
                .Select(d => WorkflowSourceGenerator.Read(d, dependencies.Options))
                .ToList();
        }

        // Workflows map to their generated classes; a coded entry maps to the type named like its file in the
        // coded-sources assembly.
        private static IEnumerable<(string, string)> MapperEntries(CompilationDependencies dependencies, List<WorkflowClass> workflows)
        {
            // When nothing is stored under LibraryName.Coded, coded stays null and entries without
            // a document yield no type.
            dependencies.FixedAssemblies.TryGetValue(dependencies.Options.LibraryName + CodedAssemblySuffix, out var coded);
            foreach (var entry in dependencies.MapperEntries)
            {
                var path = WorkflowSourceGenerator.NormalizePath(entry.DocumentPath);
                // A XAML entry takes its read class by normalized path; a coded entry
                // Helpers/Mail.cs maps to the first type in the coded assembly whose simple name
                // is Mail.
                var typeName = entry.Document != null
                    ? workflows.First(w => w.DocumentPath == path).FullName
                    : coded?.GetTypes().FirstOrDefault(t => t.Name == Path.GetFileNameWithoutExtension(path))?.FullName;
                // Entries without a type are skipped, so the generated mapper returns null for
                // them.
                if (typeName != null)
                {
                    yield return (path, typeName);
                }
            }
        }

        private static IEnumerable<MetadataReference> References(CompilationDependencies dependencies)
        {
            // File.Exists drops assemblies with no file behind their Location, such as ones with
            // an empty Location.
            var given = dependencies.FixedAssemblies.Values.Select(a => a.Location)
                .Concat(dependencies.Options.OutOfBandReferences ?? Enumerable.Empty<string>())
                .Where(File.Exists);
            var runtime = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            // Given references come before the runtime's, so on a case-insensitive file-name clash
            // the given one is kept: a package's System.Text.Json.dll wins over the runtime copy.
            return given.Concat(runtime)
                .GroupBy(Path.GetFileNameWithoutExtension, StringComparer.OrdinalIgnoreCase)
                .Select(g => MetadataReference.CreateFromFile(g.First()));
        }

        private static CompiledAssembly Emit(LoggingScope scope, string assemblyName, IReadOnlyDictionary<string, string> sources,
            IEnumerable<ResourceDescription> resources, CompilationDependencies dependencies)
        {
            var options = dependencies.Options;
            var parseOptions = new CSharpParseOptions(LanguageVersion.Latest);
            // Each tree takes its source key as its path, which is what the diagnostics in the
            // failure message show.
            var trees = sources.Select(s => CSharpSyntaxTree.ParseText(SourceText.From(s.Value, Encoding.UTF8), parseOptions, s.Key));
            var compilation = CSharpCompilation.Create(assemblyName, trees, References(dependencies),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: options.DebuggableSources ? OptimizationLevel.Debug : OptimizationLevel.Release));

            using var image = new MemoryStream();
            // Without DebuggableSources there is no symbol stream and the emit options are the
            // defaults.
            using var pdb = options.DebuggableSources ? new MemoryStream() : null;
            var result = compilation.Emit(image, pdb, manifestResources: resources,
                options: options.DebuggableSources ? new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb) : null);
            // Warnings are ignored; only errors fail, and they are listed one per line in the
            // message.
            var errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
            if (errors.Count > 0)
            {
                var message = $"Compilation of {assemblyName} failed:" + Environment.NewLine + string.Join(Environment.NewLine, errors);
                // A single CS0103 among the errors is enough to throw the more specific exception.
                throw errors.Any(e => e.Id == NameDoesNotExistErrorId)
                    ? new NameDoesNotExistCSharpCompilationException(message)
                    : new CSharpCompilationException(message);
            }

            scope.Logger.WriteLine($"Compiled {assemblyName}", Categories.Compilation);
            // The target is OutputFolder/assemblyName.dll; Pdb stays null when no symbol stream
            // was made.
            return new CompiledAssembly(Path.Combine(options.OutputFolder, assemblyName + ".dll"), image.ToArray(), pdb?.ToArray());
        }
    }
}
