// Stand-in for the workflow-processor command-line helpers (UiPath.WorkflowProcessor.CommandLine.Common.Utils).
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.WorkflowProcessor.CommandLine.Common.Utils;

/// <summary>
/// Loads a project's dependencies into the default load context and, until <see cref="End"/>, resolves the
/// assemblies they ask for from the same files. With <c>generateDependenciesJson</c> the loaded set is logged as JSON.
/// </summary>
public class AssemblyResolver
{
    private readonly LoggingScope _scope;
    private readonly bool _generateDependenciesJson;
    private readonly Dictionary<string, string> _pathsByName = new(StringComparer.OrdinalIgnoreCase);
    private bool _ended;

    public AssemblyResolver(LoggingScope scope, bool generateDependenciesJson = false)
    {
        _scope = scope;
        _generateDependenciesJson = generateDependenciesJson;
        AssemblyLoadContext.Default.Resolving += OnResolving;
    }

    public IEnumerable<Assembly> LoadDependencies(IEnumerable<string> paths)
    {
        var files = (paths ?? Enumerable.Empty<string>()).Select(Path.GetFullPath).ToList();
        foreach (var file in files)
        {
            _pathsByName[AssemblyName.GetAssemblyName(file).Name] = file;
        }

        var loaded = files.Select(Load).ToList();
        if (_generateDependenciesJson)
        {
            _scope.Logger.WriteLine(JsonConvert.SerializeObject(loaded.Select(a => new
            {
                Name = a.GetName().Name,
                Version = a.GetName().Version?.ToString(),
                a.Location,
            })), Categories.Loading);
        }

        return loaded;
    }

    public AssemblyLoadContext GetAssemblyLoadContext() => AssemblyLoadContext.Default;

    /// <summary>Stops resolving; may be called more than once. Loaded assemblies and the load context stay usable.</summary>
    public void End()
    {
        if (_ended)
        {
            return;
        }

        _ended = true;
        AssemblyLoadContext.Default.Resolving -= OnResolving;
    }

    private static Assembly Load(string file)
    {
        var name = AssemblyName.GetAssemblyName(file).Name;
        return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
            ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(file);
    }

    private Assembly OnResolving(AssemblyLoadContext context, AssemblyName name)
        => _pathsByName.TryGetValue(name.Name, out var file) ? context.LoadFromAssemblyPath(file) : null;
}
