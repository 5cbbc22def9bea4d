// Stand-in for the project settings library (UiPath.Project.*): the activity settings a project stores per
// configuration, as key/value JSON files under the project's ".settings/<configuration>" folder.
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Project.Interfaces;

namespace UiPath.Project
{
    public enum ProjectConfiguration
    {
        Debug,
        Release
    }
}

namespace UiPath.Project.Interfaces
{
    /// <summary>The settings values of one configuration, serialized.</summary>
    public interface ISettingsConfiguration
    {
        string GetValue(string key);
    }

    public interface ISettingsLoader
    {
        void Load(string projectDirectory, ProjectConfiguration configuration, ParallelOptions parallelOptions);
        ISettingsConfiguration GetConfiguration(ProjectConfiguration configuration);
    }

    public interface ISettingsCache
    {
        void Clear();
        bool TryGetValue<T>(string key, ProjectConfiguration configuration, out T value);
        void SetSerializedValue(string key, string serializedValue, ProjectConfiguration configuration);
    }
}

namespace UiPath.Project.ProjectSettings
{
    public sealed class SettingsReader : ISettingsLoader
    {
        private readonly ConcurrentDictionary<ProjectConfiguration, SettingsConfiguration> _configurations = new();

        public void Load(string projectDirectory, ProjectConfiguration configuration, ParallelOptions parallelOptions)
        {
            var values = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var folder = Path.Combine(projectDirectory ?? string.Empty, ".settings", configuration.ToString());
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : Array.Empty<string>();
            Parallel.ForEach(files, parallelOptions, file =>
            {
                foreach (var property in JObject.Parse(File.ReadAllText(file)).Properties())
                    values[property.Name] = property.Value.ToString(Formatting.None);
            });
            _configurations[configuration] = new SettingsConfiguration(values);
        }

        public ISettingsConfiguration GetConfiguration(ProjectConfiguration configuration)
            => _configurations.TryGetValue(configuration, out var loaded) ? loaded : new SettingsConfiguration(new Dictionary<string, string>());

        private sealed class SettingsConfiguration(IDictionary<string, string> values) : ISettingsConfiguration
        {
            public string GetValue(string key) => values.TryGetValue(key, out var value) ? value : null;
        }
    }

    public sealed class SettingsCache : ISettingsCache
    {
        private readonly ConcurrentDictionary<(string, ProjectConfiguration), string> _values = new();

        public void Clear() => _values.Clear();

        public bool TryGetValue<T>(string key, ProjectConfiguration configuration, out T value)
        {
            value = default;
            if (!_values.TryGetValue((key, configuration), out var serialized))
                return false;
            value = JsonConvert.DeserializeObject<T>(serialized);
            return true;
        }

        public void SetSerializedValue(string key, string serializedValue, ProjectConfiguration configuration)
            => _values[(key, configuration)] = serializedValue;
    }
}
