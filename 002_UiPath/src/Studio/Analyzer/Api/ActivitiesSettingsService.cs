/*
 * Serves activity settings read-only from the Release project configuration. Load clears the cache
 * and reloads settings from a project directory, unless CanLoadSettings is false. TryGetValue
 * checks the cache first. On a miss it reads the serialized value from the loader's Release
 * configuration, stores it in the cache and reads it back as T. Writes return false, the Add
 * methods do nothing, and observer registration returns null.
 */
using UiPath.Activities.Api.Base;
using UiPath.Shared.Extensions;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Project;
using UiPath.Project.Interfaces;

namespace UiPath.Studio.Analyzer.Api;

internal sealed class ActivitiesSettingsService : IAnalyzerActivitiesSettingsService
{
    private readonly ISettingsCache _settingsCache;
    private readonly ISettingsLoader _settingsLoader;
    /// <summary>
    /// Every cache lookup and every load here uses this one configuration.
    /// </summary>
    private const ProjectConfiguration ReleaseProjectConfiguration = ProjectConfiguration.Release;

    public bool CanLoadSettings { get; set; } = true;

    public ActivitiesSettingsService(ISettingsCache settingsCache, ISettingsLoader settingsLoader)
    {
        _settingsCache = settingsCache;
        _settingsLoader = settingsLoader;
    }

    public void AddCategory(SettingsCategory category)
    {
    }

    public void AddSection(SettingsCategory category, SettingsSection section)
    {
    }

    public void AddSetting(SettingsEditorControlContainer parent, SettingDescriptionBase setting)
    {
    }

    public void AddSetting(SettingsEditorControlContainer parent, SettingsEditorControl setting)
    {
    }

    public void Load(string projectDirectory)
    {
        // When loading is turned off, the existing cache and loader contents are kept as they are.
        if (!CanLoadSettings)
            return;
        // The cache is cleared first because TryGetValue checks it before the loader, so entries
        // from an earlier load would otherwise shadow the new values.
        _settingsCache.Clear();
        _settingsLoader.Load(projectDirectory, ReleaseProjectConfiguration, projectDirectory.GetDefaultParallelOptionsForNetworkPaths());
    }

    public bool TryGetValue<T>(string key, out T value)
    {
        if (_settingsCache.TryGetValue(key, ReleaseProjectConfiguration, out value))
            return true;
        // This is the cache-miss path. The raw value comes from the loaded Release configuration.
        var serializedValue = _settingsLoader.GetConfiguration(ReleaseProjectConfiguration).GetValue(key);
        if (serializedValue is not null)
        {
            // After this, later calls for the same key are answered by the cache without reaching
            // the loader.
            _settingsCache.SetSerializedValue(key, serializedValue, ReleaseProjectConfiguration);
            return _settingsCache.TryGetValue(key, ReleaseProjectConfiguration, out value);
        }
        return false;
    }

    public bool TrySetValue(string key, string value) => false;

    public Task<bool> TrySetValueAsync(string key, string value) => Task.FromResult(false);

    public IDisposable RegisterValueChangedObserver(SettingsObserver observer) => null;
}
