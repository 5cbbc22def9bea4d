/*
 * Reads a bindings JSON file through the injected file system and makes one WorkflowBindings for
 * each top-level JSON property, pairing the property name with its list of Binding objects.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;

namespace UiPath.ActivityCompiler.CommandLine.Bindings
{
    internal class BindingsDeserializer
    {
        private readonly IFileSystem _fileSystem;

        public BindingsDeserializer(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }
        
        public IReadOnlyCollection<WorkflowBindings> DeserializeFromPath(string path)
        {
            var stringifiedBindings = _fileSystem.File.ReadAllText(path);
            // Expects a JSON object such as {"a": [...], "b": [...]}, which yields two entries.
            var bindings = JsonConvert.DeserializeObject<Dictionary<string, List<Binding>>>(stringifiedBindings);
            return bindings.Select(r => new WorkflowBindings(r.Key, r.Value)).ToList();
        }
    }
}
