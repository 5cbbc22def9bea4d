// Stand-in for the activities SDK's entry points: the design API a package is handed when it registers,
// and the feature check both share.
using UiPath.Activities.Api.Base;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Api
{
    public interface IHasFeature
    {
        bool HasFeature(string name);
    }
}

namespace UiPath.Activities.Api.Base
{
    public interface IActivitiesSettingsReader
    {
        bool TryGetValue<T>(string key, out T value);
    }
}

namespace UiPath.Studio.Activities.Api
{
    public interface IWorkflowDesignApi : UiPath.Api.IHasFeature
    {
        IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; }
        IActivitiesSettingsService Settings { get; }
    }

    public interface IRegisterWorkflowDesignApi
    {
        void Initialize(IWorkflowDesignApi api);
    }
}

namespace UiPath.Studio.Activities.Api.Settings
{
    /// <summary>Where a package adds its settings; the analyzer only reads them.</summary>
    public interface IActivitiesSettingsService
    {
    }

    public class SettingsCategory { }
    public class SettingsSection { }
    public class SettingsEditorControlContainer { }
    public class SettingsEditorControl { }
    public class SettingDescriptionBase { }
    public class SettingsObserver { }
}

namespace UiPath.Studio.Activities.Api.ObjectLibrary
{
    public interface ILibraryService { }
    public interface IContentOperations { }
    public interface IObjectOperations { }
    public interface IContentDescription { }
    public interface IObjectSelectionDescription { }
    public interface ISourcesChangedArgs { }
    public interface IObjectDragArgs { }
    public interface IObjectCreateCriteria { }
}
