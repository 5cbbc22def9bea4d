/*
 * Answers which package bindings apply to an activity type, using bindings data that is loaded
 * lazily on the first lookup. The data comes from the metadata service when it has items,
 * otherwise from PackageBindingsMetadata.json in the project's .project folder, otherwise from an
 * empty set. Reset discards the loaded data so that the next lookup loads it again.
 */
using System.IO.Abstractions;

using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.PackageBindings;
using UiPath.StudioWeb.StudioCommon.Bindings;
using UiPath.StudioWeb.StudioCommon.Bindings.Json;


namespace UiPath.Studio.DataBaseServer.Services
{
    internal sealed class PackageBindingsMetadataRepository : IPackageBindingsMetadataRepository
    {
        /// <summary>
        /// Not readonly because Reset replaces it. The Lazy keeps whatever the first access
        /// produced, including an empty set, until Reset runs.
        /// </summary>
        private Lazy<ActivityPackageBindings> _packageBindings;
        private readonly IFileSystem _fileSystem;
        private readonly IDbPathService _dbPathService;
        private readonly IPackageBindingsMetadataService _packageBindingsMetadataService;

        public PackageBindingsMetadataRepository(
            IFileSystem fileSystem,
            IDbPathService dbPathService,
            IPackageBindingsMetadataService packageBindingsMetadataService)
        {
            _fileSystem = fileSystem;
            _dbPathService = dbPathService;
            _packageBindings = new Lazy<ActivityPackageBindings>(InitPackageBindingsMetadata);
            _packageBindingsMetadataService = packageBindingsMetadataService;
        }

        public bool TryGetPackageBindingMetadatas(Type activityType, out IReadOnlyList<BindingDef> bindingDef)
        {
            // Callers get an empty list, not null, whenever false is returned.
            bindingDef = Array.Empty<BindingDef>();
            // A null loaded value and a null ActivityBindings both count as having no bindings.
            var dictionary = _packageBindings.Value?.ActivityBindings;
            if (dictionary == null)
            {
                return false;
            }

            if (dictionary.TryGetValue(GetGenericFullName(activityType), out var list))
            {
                bindingDef = list;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            _packageBindings = new Lazy<ActivityPackageBindings>(InitPackageBindingsMetadata);
        }

        private static string GetGenericFullName(Type type)
        {
            // Generic types are keyed by their open definition, so List<int> and List<string> both
            // look up System.Collections.Generic.List`1.
            return type.IsGenericType ? type.GetGenericTypeDefinition().FullName : type.FullName;
        }

        private ActivityPackageBindings InitPackageBindingsMetadata()
        {
            // Items from the service take priority; the file is only read when Items is null.
            var packageBindings = _packageBindingsMetadataService.Items;
            if (packageBindings is not null)
            {
                return packageBindings;
            }

            try
            {
                // A null ProjectFolder gives a path relative to the current directory instead of
                // throwing.
                var packageBindingsMetadataFilePath = _fileSystem.Path.Combine(
                    _dbPathService.ProjectFolder ?? string.Empty,
                    ".project",
                    "PackageBindingsMetadata.json");
                ActivityPackageBindings result = null;
                if (_fileSystem.File.Exists(packageBindingsMetadataFilePath))
                {
                    // Retry in case the file is briefly locked by another writer.
                    ExceptionMethods.ExecuteWithRetry(() =>
                    {
                        using var stream = _fileSystem.File.Open(
                            packageBindingsMetadataFilePath,
                            FileMode.Open,
                            FileAccess.Read);
                        result = ActivityPackageBindings.Deserialize(stream);
                    }, 10, 400, true, false);

                    return result;
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is traced and falls through to an empty set, which the
                // Lazy then keeps until Reset.
                ex.Trace(nameof(InitPackageBindingsMetadata));
            }

            // Also reached when the file does not exist.
            return new ActivityPackageBindings();
        }
    }
}
