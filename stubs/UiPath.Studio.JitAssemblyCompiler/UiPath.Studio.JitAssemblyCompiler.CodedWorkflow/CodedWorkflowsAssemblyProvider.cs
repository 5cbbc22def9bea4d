// Stand-in for the generated-assemblies engine (UiPath.Studio.JitAssemblyCompiler.CodedWorkflow): the design-time
// build of a project's coded workflows, compiled with Roslyn.
using System.IO.Abstractions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Project;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

public sealed class CodedWorkflowsAssemblyProvider : IAssemblyProvider
{
    /// <summary>The folder, under the project's, that holds the assemblies generated from the project.</summary>
    public const string GeneratedAssembliesFolder = ".local/GeneratedAssemblies";
    private static readonly string[] SkippedFolders = [".local", ".objects", ".settings", ".tmh", "bin", "obj"];
    private readonly IFileSystem _fileSystem;

    public CodedWorkflowsAssemblyProvider(IFileSystem fileSystem) => _fileSystem = fileSystem;

    public string Name => "Coded workflows";

    /// <summary>
    /// Compiles the project's .cs files into &lt;project folder&gt;/.local/GeneratedAssemblies/&lt;project name&gt;.CodedWorkflows.dll
    /// against the running framework and the project's referenced assemblies; none when the project has no .cs file.
    /// A compile error fails the repair with the compiler's messages.
    /// </summary>
    public Task<IEnumerable<string>> GenerateAssemblies(IWorkflowProject project, CancellationToken ct)
    {
        var projectDirectory = _fileSystem.Path.GetDirectoryName(_fileSystem.Path.GetFullPath(project.FilePath.FixPathSeparators()));
        var sources = _fileSystem.Directory.EnumerateFiles(projectDirectory, "*.cs", SearchOption.AllDirectories)
            .Where(path => !_fileSystem.Path.GetRelativePath(projectDirectory, path).Split('/', '\\').Any(SkippedFolders.Contains))
            .OrderBy(path => path, StringComparer.Ordinal)
            .ToList();
        if (sources.Count == 0)
            return Task.FromResult(Enumerable.Empty<string>());

        var assemblyName = $"{project.Name}.CodedWorkflows";
        var trees = sources.Select(path => CSharpSyntaxTree.ParseText(_fileSystem.File.ReadAllText(path), path: path, cancellationToken: ct));
        var frameworkDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location);
        var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
            .Where(path => Path.GetDirectoryName(path) == frameworkDirectory)
            .Concat(project.ReferencedAssemblies.Where(_fileSystem.File.Exists))
            .Select(path => MetadataReference.CreateFromFile(path));
        var compilation = CSharpCompilation.Create(assemblyName, trees, references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, nullableContextOptions: NullableContextOptions.Enable));

        var outputDirectory = _fileSystem.Path.Combine(projectDirectory, GeneratedAssembliesFolder);
        _fileSystem.Directory.CreateDirectory(outputDirectory);
        var outputPath = _fileSystem.Path.Combine(outputDirectory, assemblyName + ".dll");
        using var output = new MemoryStream();
        var result = compilation.Emit(output, cancellationToken: ct);
        if (!result.Success)
        {
            var errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString());
            throw new InvalidOperationException($"The coded workflows of '{project.Name}' do not compile:{Environment.NewLine}{string.Join(Environment.NewLine, errors)}");
        }
        _fileSystem.File.WriteAllBytes(outputPath, output.ToArray());
        return Task.FromResult<IEnumerable<string>>([outputPath]);
    }
}
