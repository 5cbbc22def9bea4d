// Stand-in for the workflow-processor assembly helpers (UiPath.WorkflowProcessor.Common.Utils).
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;

namespace UiPath.WorkflowProcessor.Common.Utils;

public static class AssemblyUtils
{
    /// <summary>
    /// Loads the assemblies that <paramref name="assemblies"/> reference and that are not loaded yet: by name,
    /// else from the folder of the assembly that references them. One that can be found nowhere is skipped.
    /// </summary>
    public static void ResolveReferencesAndLoad(IEnumerable<Assembly> assemblies)
    {
        foreach (var assembly in assemblies)
        {
            var folder = string.IsNullOrEmpty(assembly.Location) ? null : Path.GetDirectoryName(assembly.Location);
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                if (IsLoaded(reference.Name))
                {
                    continue;
                }

                try
                {
                    Assembly.Load(reference);
                }
                catch (Exception) when (folder != null && File.Exists(Path.Combine(folder, reference.Name + ".dll")))
                {
                    AssemblyLoadContext.Default.LoadFromAssemblyPath(Path.Combine(folder, reference.Name + ".dll"));
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Could not load {reference.FullName}: {e.Message}");
                }
            }
        }
    }

    /// <summary>Loads each assembly by its simple name; a name that does not load is skipped.</summary>
    public static void TryLoadAssembliesWithPartialName(IEnumerable<string> assemblyNames)
    {
        foreach (var name in assemblyNames)
        {
            try
            {
                Assembly.Load(new AssemblyName(name));
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Could not load {name}: {e.Message}");
            }
        }
    }

    private static bool IsLoaded(string name)
        => AppDomain.CurrentDomain.GetAssemblies().Any(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
}
