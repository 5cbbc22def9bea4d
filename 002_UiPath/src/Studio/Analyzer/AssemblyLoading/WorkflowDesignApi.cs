/*
 * Supplies the workflow design API to activity packages loaded by the analyzer. Only three
 * services are real: the analyzer configuration service, the activity settings service and the
 * expression service, all passed to the constructor. Every other service property builds a new
 * instance of one of the nested no-op classes on each read. Those classes ignore registrations and
 * return false, zero, empty strings or empty collections. HasFeature reports a fixed set of
 * capability names as supported.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Api;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Activities;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Activities.Api.Mocking;
using UiPath.Studio.Activities.Api.ProjectProperties;
using UiPath.Studio.Activities.Api.ScopedActivities;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Activities.Api.Wizards;
using UiPath.Studio.Api.Telemetry;
using UiPath.Studio.Api.Theme;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal class WorkflowDesignApi : IWorkflowDesignApi, IHasFeature
    {
        public WorkflowDesignApi(IAnalyzerConfigurationService analyzerConfigurationService, IActivitiesSettingsService activitiesSettingsReader, IExpressionService expressionService)
        {
            WorkflowAnalyzerConfigService = analyzerConfigurationService;
            Settings = activitiesSettingsReader;
            ExpressionService = expressionService;
        }

        /// <summary>
        /// Factory delegate whose only parameter is the analyzer configuration service, so whatever
        /// builds it must supply the settings and expression services to the constructor.
        /// </summary>
        public delegate WorkflowDesignApi Factory(IAnalyzerConfigurationService analyzerConfigurationService);

        public IActivitiesSettingsService Settings { get; }
        public IThemeService Theme => new ThemeServiceNoOp();
        public IWizardsService Wizards => new WizardsServiceNoOp();
        public IAccessProvider AccessProvider => new AccessProviderNoOp();
        /// <summary>
        /// This is the only service property with a setter, so the configuration service can be
        /// replaced after construction.
        /// </summary>
        public IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; set; }
        public ITelemetryService Telemetry => new TelemetryServiceNoOp();
        public IScopedActivitiesService ScopedActivitiesService => new ScopedActivitiesServiceNoOp();
        public IActivityFactoryRepository ActivityFactory => new ActivityFactoryRepositoryNoOp();
        public IExtensionsInstallerService ExtensionsInstallerService => new ExtensionsInstallerServiceNoOp();
        public UiPath.Studio.Activities.Api.ObjectLibrary.ILibraryService ObjectLibrary => new ObjectLibraryNoOp();
        public IProjectPropertiesService ProjectPropertiesService => new ProjectPropertiesServiceNoOp();
        public IStudioDesignSettingsService StudioDesignSettings => new StudioDesignSettingsNoOp();
        public IExpressionService ExpressionService { get; }
        public IExclusiveScopedActivitiesService ExclusiveScopedActivitiesService => new ExclusiveScopedActivitiesServiceNoOp();
        public IMockActivityService MockActivityService => new MockActivityServiceNoOp();
        public IOrganizationalSettingsService OrganizationalSettings => new OrganizationalSettingsServiceNoOp();

        public bool HasFeature(string name)
        {
            return HasFeatureInternal(name);
        }

        /// <summary>
        /// Static, so it can be checked without an instance. Matching is exact and case-sensitive
        /// against the listed names: "WorkflowAnalyzerV8" returns true, while "WorkflowAnalyzerV9"
        /// or "settingsv1" return false. Any name not listed is reported as unsupported.
        /// </summary>
        internal static bool HasFeatureInternal(string name)
        {
            if (name is "WorkflowAnalyzerV1" or "WorkflowAnalyzerV2" or "WorkflowAnalyzerV3"
                or "WorkflowAnalyzerV4" or "WorkflowAnalyzerV5" or "WorkflowAnalyzerV6"
                or "WorkflowAnalyzerV7" or "WorkflowAnalyzerV8" or "WorkflowAnalyzerConfigService"
                or "SettingsV1" or "ExpressionServiceV1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for any key, as ActivitiesSettingsService.TrySetValue does, so no value is
        /// ever stored.
        /// </summary>
        public bool TrySetValue(string key, string value)
        {
            return false;
        }

        internal class StudioDesignSettingsNoOp : IStudioDesignSettingsService
        {
            /// <summary>
            /// Reports modern design behavior as off.
            /// </summary>
            public bool ModernBehavior => false;
        }

        internal class ThemeServiceNoOp : IThemeService
        {
            /// <summary>
            /// Returns a fixed 0 regardless of any current theme.
            /// </summary>
            public int GetThemeType()
            {
                return 0;
            }
        }

        internal class ProjectPropertiesServiceNoOp : IProjectPropertiesService
        {
            /// <summary>
            /// Both values are fixed: expression language 0 and an empty directory string, never
            /// null.
            /// </summary>
            public int GetExpressionLanguage()
            {
                return 0;
            }

            public string GetProjectDirectory()
            {
                return string.Empty;
            }
        }

        internal class WizardsServiceNoOp : IWizardsService
        {
            public void Register(WizardCollection collection)
            {
            }
        }

        /// <summary>
        /// Every token and resource URL request completes at once with an empty string, never null,
        /// and the cancellation tokens are not observed.
        /// </summary>
        internal class AccessProviderNoOp : IAccessProvider
        {
            public Task<string> GetAccessToken(string scope, bool force = false)
            {
                return Task.FromResult(string.Empty);
            }
            public Task<string> GetAccessToken(string scope, bool force = false, CancellationToken cancellationToken = default)
            {
                return Task.FromResult(string.Empty);
            }
            public Task<string> GetResourceUrl(string scope)
            {
                return Task.FromResult(string.Empty);
            }
            public Task<string> GetResourceUrl(string scope, CancellationToken cancellationToken)
            {
                return Task.FromResult(string.Empty);
            }
        }

        /// <summary>
        /// Reports telemetry as disabled.
        /// </summary>
        internal class TelemetryServiceNoOp : ITelemetryService
        {
            public bool IsEnabled => false;
        }

        /// <summary>
        /// Scope registrations are ignored in both the single and the collection form.
        /// </summary>
        internal class ScopedActivitiesServiceNoOp : IScopedActivitiesService
        {
            public void SetScopedActivities(Type scopeActivity, IReadOnlyCollection<Type> activitiesCollection)
            {
            }

            public void SetScopedActivity(Type scopeActivity, Type activity)
            {
            }
        }

        /// <summary>
        /// Activity factories passed to either Register overload are dropped, so no factory is kept
        /// or invoked.
        /// </summary>
        internal class ActivityFactoryRepositoryNoOp : IActivityFactoryRepository
        {
            public void Register<T>(Func<string, T> activityFactory, string activityDataId) where T : System.Activities.Activity
            {
            }


            public void Register(
                Type activityType,
                Func<string, System.Activities.Activity> activityFactory,
                string activityDataId)
            {
            }
        }

        /// <summary>
        /// Excel add-in and extension install requests are ignored.
        /// </summary>
        internal class ExtensionsInstallerServiceNoOp : IExtensionsInstallerService
        {
            public void InstallExcelAddIn()
            {
            }

            public void InstallExtension(string extensionName)
            {
            }
        }

        internal class ExclusiveScopedActivitiesServiceNoOp : IExclusiveScopedActivitiesService
        {
            public void AddExclusiveScopedActivities(Type scopeActivity, IReadOnlyCollection<Type> exclusiveActivitiesCollection)
            {
            }
        }

        internal class MockActivityServiceNoOp : IMockActivityService
        {
            /// <summary>
            /// Unlike the other no-op classes these properties hold values, but MockActivityService
            /// creates a new instance on every read, so a value assigned through one read is not
            /// present on the next.
            /// </summary>
            public Action<ModelItem, System.Activities.Activity> OnSurroundWithMock { get; set; }
            public Func<System.Activities.Activity, Dictionary<string, System.Activities.Activity>> OnGetMockActivityInfo { get; set; }
            public Type MockActivityType { get; set; }
        }

        internal class OrganizationalSettingsServiceNoOp : IOrganizationalSettingsService
        {
            /// <summary>
            /// Completes at once with a new empty dictionary for any keys, so a lookup of a
            /// requested key in the result finds nothing.
            /// </summary>
            public Task<Dictionary<string, object>> GetSettingsAsync(IEnumerable<string> keys, CancellationToken ct = default)
            {
                return Task.FromResult(new Dictionary<string, object>());
            }
        }
    }
}
