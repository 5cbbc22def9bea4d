/*
 * Serves activity settings reads from the Release project configuration. It checks a settings
 * cache first and falls back to a settings loader on a miss. A value found by the loader is stored
 * in the cache in serialized form and then read back through the cache, so typed conversion to T
 * always goes through the cache. Registration calls and TrySetValue are accepted but store
 * nothing.
 */
using UiPath.Activities.Api.Base;
using UiPath.Project;
using UiPath.Project.Interfaces;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal class ActivitiesSettingsService : IActivitiesSettingsService, IActivitiesSettingsReader
    {
        private readonly ISettingsCache _settingsCache;
        private readonly ISettingsLoader _settingsLoader;
        /// <summary>
        /// Every cache lookup, cache write and loader request uses this one configuration, and no
        /// other configuration is ever consulted.
        /// </summary>
        private const ProjectConfiguration ReleaseProjectConfiguration = ProjectConfiguration.Release;

        public ActivitiesSettingsService(ISettingsCache settingsCache, ISettingsLoader settingsLoader)
        {
            _settingsCache = settingsCache;
            _settingsLoader = settingsLoader;
        }

        /// <summary>
        /// Category, section and setting registrations are discarded, so nothing added through
        /// these methods can be read back later.
        /// </summary>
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

        public bool TryGetValue<T>(string key, out T value)
        {
            if (_settingsCache.TryGetValue<T>(key, ReleaseProjectConfiguration, out value))
            {
                return true;
            }

            var serializedValue = _settingsLoader.GetConfiguration(ReleaseProjectConfiguration).GetValue(key);
            if (serializedValue != null)
            {
                _settingsCache.SetSerializedValue(key, serializedValue, ReleaseProjectConfiguration);
                return _settingsCache.TryGetValue<T>(key, ReleaseProjectConfiguration, out value);
            }

            return false;
        }

        public bool TrySetValue(string key, string value)
        {
            return false;
        }
    }
}
