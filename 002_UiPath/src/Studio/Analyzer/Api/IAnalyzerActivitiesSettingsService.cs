/*
 * Declares a service that reads activity settings and can load them from a project directory, with
 * a settable load flag.
 */
using UiPath.Activities.Api.Base;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Studio.Analyzer.Api;

public interface IAnalyzerActivitiesSettingsService : IActivitiesSettingsService, IActivitiesSettingsReader
{
    void Load(string projectDirectory);
    bool CanLoadSettings { get; set; }
}
