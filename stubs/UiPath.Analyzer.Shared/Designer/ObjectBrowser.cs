// Stand-in for the object browser's info service (UiPath.Studio.ObjectBrowser.Services): which of a project's
// packages carry object-library elements, as the packages' registrations told it.
using System.Collections.Concurrent;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    public interface IObjectBrowserInfoService
    {
        Task<IReadOnlyCollection<string>> GetDependenciesWithObjectBrowserElements(List<string> objectBrowserPackages, Dictionary<string, string> projectPackageMapping);
        IReadOnlyCollection<IDependency> GetRegisteredObjectBrowserReferenceWithHighestVersion(IReadOnlyCollection<IDependency> dependencies, Dictionary<string, string> topLevelDependencyMapping);
        void RegisterAssemblyUsingObjectBrowser(string assemblyPath);
    }
}

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserInfoService : IObjectBrowserInfoService
    {
        private readonly ConcurrentDictionary<string, string> _registeredAssemblies = new(StringComparer.OrdinalIgnoreCase);

        public ObjectBrowserInfoService(Func<IPlatformWrapper> platformWrapperFactory)
        {
        }

        /// <summary>The library paths of the packages with object-library elements: their mapped path, or their name when none is mapped.</summary>
        public Task<IReadOnlyCollection<string>> GetDependenciesWithObjectBrowserElements(List<string> objectBrowserPackages, Dictionary<string, string> projectPackageMapping)
            => Task.FromResult<IReadOnlyCollection<string>>((objectBrowserPackages ?? new List<string>())
                .Select(p => projectPackageMapping != null && projectPackageMapping.TryGetValue(p, out var path) ? path : p).ToList());

        /// <summary>The dependencies one of whose assemblies registered object-library content, the highest version of each.</summary>
        public IReadOnlyCollection<IDependency> GetRegisteredObjectBrowserReferenceWithHighestVersion(IReadOnlyCollection<IDependency> dependencies, Dictionary<string, string> topLevelDependencyMapping)
            => (dependencies ?? Array.Empty<IDependency>()).OfType<IPackageReference>()
                .Where(d => d.Assemblies?.Any(a => _registeredAssemblies.ContainsKey(Path.GetFileNameWithoutExtension(a))) == true)
                .GroupBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
                .Select(g => (IDependency)g.OrderByDescending(d => Version.TryParse(d.Version, out var v) ? v : new Version()).First())
                .ToList();

        public void RegisterAssemblyUsingObjectBrowser(string assemblyPath)
        {
            if (!string.IsNullOrEmpty(assemblyPath))
                _registeredAssemblies[Path.GetFileNameWithoutExtension(assemblyPath)] = assemblyPath;
        }
    }
}
