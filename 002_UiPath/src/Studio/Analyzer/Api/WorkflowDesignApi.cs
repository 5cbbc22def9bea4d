/*
 * Gives the workflow analyzer an implementation of the workflow design API that has almost no live
 * host behind it. Four services arrive through the constructor. Most of the other service
 * properties build a new inert object on every read, whose methods do nothing or return empty
 * strings, empty collections, false, zero or null. A few properties return null outright. Feature
 * checks go through HasFeature, which matches names against a fixed list. The one exception is
 * "SettingsV1", whose answer depends on whether the injected settings service says it can load
 * settings.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Api;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Activities;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.BusyService;
using UiPath.Studio.Activities.Api.DialogServices;
using UiPath.Studio.Activities.Api.DialogServices.Web;
using UiPath.Studio.Activities.Api.DocumentFactory;
using UiPath.Studio.Activities.Api.ExpressionEditor;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Activities.Api.FileService;
using UiPath.Studio.Activities.Api.Forms;
using UiPath.Studio.Activities.Api.Licensing;
using UiPath.Studio.Activities.Api.Locations;
using UiPath.Studio.Activities.Api.Mocking;
using UiPath.Studio.Activities.Api.Morphing;
using UiPath.Studio.Activities.Api.MigrateProject;
using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Studio.Activities.Api.OnlineServices;
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Activities.Api.PackageManagement;
using UiPath.Studio.Activities.Api.Policies;
using UiPath.Studio.Activities.Api.ProjectProperties;
using UiPath.Studio.Activities.Api.SapIntegration;
using UiPath.Studio.Activities.Api.ScopedActivities;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Activities.Api.SyncObjects;
using UiPath.Studio.Activities.Api.UiConnection;
using UiPath.Studio.Activities.Api.Wizards;
using UiPath.Studio.Activities.Api.Workflow;
using UiPath.Studio.Activities.Api.CodeEditor;
using UiPath.Studio.Activities.Api.Widgets;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.Api.Telemetry;
using UiPath.Studio.Api.Theme;
using UiPath.Studio.Contracts.Interfaces;
using Error = UiPath.Studio.Activities.Api.Error;
using Activity = System.Activities.Activity;
using UiPath.Studio.Activities.Api.AiRobot;

namespace UiPath.Studio.Analyzer.Api;

/// <summary>
/// The four constructor-supplied services and the two objects created once at construction are the
/// only members whose identity stays the same from one read to the next. Every other service
/// property is expression-bodied or null.
/// </summary>
public sealed class WorkflowDesignApi : IWorkflowDesignApi, IHasFeature
{
    /// <summary>
    /// Whoever holds this delegate passes in only the analyzer configuration service. The
    /// delegate's target must supply the settings, expression and object library services that the
    /// constructor also needs.
    /// </summary>
    public delegate WorkflowDesignApi Factory(IAnalyzerConfigurationService analyzerConfigurationService);

    /// <summary>
    /// HasFeatureInternal compares names against this list by exact, case-sensitive string
    /// equality, so "workflowanalyzerv3" or a number past the last entry, such as
    /// "WorkflowAnalyzerV18", reports false. "SettingsV1" is listed, but HasFeature intercepts that
    /// name before it reaches the list, so the entry only affects direct callers of
    /// HasFeatureInternal.
    /// </summary>
    private static readonly string[] SupportedFeatures =
    [
        "WorkflowAnalyzerV1",
        "WorkflowAnalyzerV2",
        "WorkflowAnalyzerV3",
        "WorkflowAnalyzerV4",
        "WorkflowAnalyzerV5",
        "WorkflowAnalyzerV6",
        "WorkflowAnalyzerV7",
        "WorkflowAnalyzerV8",
        "WorkflowAnalyzerV9",
        "WorkflowAnalyzerV10",
        "WorkflowAnalyzerV11",
        "WorkflowAnalyzerV12",
        "WorkflowAnalyzerV13",
        "WorkflowAnalyzerV14",
        "WorkflowAnalyzerV15",
        "WorkflowAnalyzerV16",
        "WorkflowAnalyzerV17",
        "WorkflowAnalyzerConfigService",
        "SettingsV1",
        "ExpressionServiceV1",
        "DesignTimeExpressionExpanderServiceV1",
        "ObjectRepositoryV1",
        "ResultType",
        "JitCustomTypeServiceV6",
        "LocalTriggersV1"
    ];

    /// <summary>
    /// The four arguments are stored as given with no null checks. WorkflowAnalyzerConfigService
    /// and ObjectLibrary keep public setters and can be swapped after construction. Settings and
    /// ExpressionService are fixed for the object's lifetime.
    /// </summary>
    public WorkflowDesignApi(
        IAnalyzerConfigurationService analyzerConfigurationService,
        IActivitiesSettingsService activitiesSettingsReader, IExpressionService expressionService,
        ILibraryService objectLibraryService)
    {
        WorkflowAnalyzerConfigService = analyzerConfigurationService;
        Settings = activitiesSettingsReader;
        ExpressionService = expressionService;
        ObjectLibrary = objectLibraryService;
    }

    public IActivitiesSettingsService Settings { get; }

    /// <summary>
    /// Expression-bodied properties like this one construct a new object on every read. Two reads
    /// are therefore never the same reference, and state put on one instance is not seen through
    /// the next read.
    /// </summary>
    public IThemeService Theme => new ThemeServiceNoOp();

    public IWizardsService Wizards => new WizardsServiceNoOp();

    public IAccessProvider AccessProvider => new AccessProviderNoOp();

    /// <summary>
    /// This is settable, unlike Settings, so code holding the API can replace the configuration
    /// service after construction. Later reads see the new value.
    /// </summary>
    public IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; set; }

    public ITelemetryService Telemetry => new TelemetryServiceNoOp();

    public IScopedActivitiesService ScopedActivitiesService => new ScopedActivitiesServiceNoOp();

    public IActivitySynonymService ActivitySynonymService => new ActivitySynonymServiceNoOp();

    public IAttendedActivityService AttendedActivityService => new AttendedActivityServiceNoOp();

    public IActivityFactoryRepository ActivityFactory => new ActivityFactoryRepositoryNoOp();

    public IExtensionsInstallerService ExtensionsInstallerService => new ExtensionsInstallerServiceNoOp();

    /// <summary>
    /// Also settable, so the object library service passed to the constructor can be replaced
    /// later.
    /// </summary>
    public ILibraryService ObjectLibrary { get; set; }

    public ISyncObjectsService SyncObjectsService => new SyncObjectsServiceNoOp();

    public IProjectPropertiesService ProjectPropertiesService => new ProjectPropertiesServiceNoOp();

    public IProjectDependenciesService ProjectDependenciesService => new ProjectDependenciesServiceNoOp();

    public IStudioDesignSettingsService StudioDesignSettings => new StudioDesignSettingsNoOp();

    public IExpressionService ExpressionService { get; }

    public IDesignTimeExpressionExpanderService DesignTimeExpressionExpanderService => new DesignTimeExpressionExpanderServiceNoOp();

    public IExclusiveScopedActivitiesService ExclusiveScopedActivitiesService => new ExclusiveScopedActivitiesServiceNoOp();

    /// <summary>
    /// Because a new MockActivityServiceNoOp is built on every read, assigning OnSurroundWithMock
    /// or MockActivityType through this property has no visible effect. The next read returns a
    /// fresh instance whose properties are unset.
    /// </summary>
    public IMockActivityService MockActivityService => new MockActivityServiceNoOp();

    public IOrganizationalSettingsService OrganizationalSettings => new OrganizationalSettingsServiceNoOp();

    public IWindowOperationsService WindowOperations => new WindowOperationsServiceNoOp();

    public IPackageBindingsService PackageBindings => new PackageBindingsServiceNoOp();

    public IOrchestratorApiService OrchestratorApiService => new OrchestratorApiServiceNoOP();

    public ILicenseApiService LicenseApiService => new LicenseApiServiceNoOP();

    public IStudioBusyService BusyService => new StudioBusyServiceNoOp();

    public IActivityTriggerService ActivityTriggerService => new ActivityTriggerServiceNoOp();

    public ILocalTriggersService LocalTriggersService => new LocalTriggersServiceNoOp();

    public IScreenshotStorageService ScreenshotStorageService => new ScreenshotStorageServiceNoOp();

    public IVariableService VariableService => new VariableServiceNoOp();

    public IArgumentService ArgumentService => new ArgumentServiceNoOp();

    public IOrchestratorFolderService OrchestratorFolderService => new OrchestratorFolderServiceNoOp();

    public IDialogService DialogService => new DialogServiceNoOp();

    public IUIConnectionService UIConnectionService => new UIConnectionServiceNoOp();

    public IExpressionEditorServiceFactory ExpressionEditorServiceFactory => new ExpressionEditorFactoryNoOp();

    /// <summary>
    /// Returns null rather than an inert object, as do the document factory, policies, toolbox,
    /// code editor, entitlements, morph and migrate project properties below. Callers must check
    /// for null before use.
    /// </summary>
    public IWorkflowOperationsService WorkflowOperationsService => null;

    public IDesignFormsService FormsService => new FormsServiceNoOp();

    public IDotnetRuntime DotnetRuntime => new DotnetRuntimeNoOp();

    public IWidgetSupportInfoService WidgetSupportInfoService => new WidgetSupportInfoServiceNoOp();

    public IDocumentFactoryService DocumentFactoryService => null;

    public IPoliciesService PoliciesService => null;

    public IApiToolboxService ToolboxService => null;

    public ICodeEditorService CodeEditorService => null;

    public IEntitlementsService EntitlementsService => null;

    public IMorphActivityService MorphActivityService => null;

    public IMigrateProjectService MigrateProjectService => null;

    public IApiFeatureService FeatureService { get; }

    public IPackageManagementService PackageManagementService => new PackageManagementServiceNoOp();
    
    public IAiRobotService AiRobotService => new AiRobotServiceNoOp();
    
    public IAutopilotPanel AutopilotPanel => new AutopilotPanelNoOp();

    /// <summary>
    /// Uses an initializer rather than an expression body, so the same instance is returned on
    /// every read. The same holds for OnlineServicesConfiguration below.
    /// </summary>
    public ISapIntegrationService SapIntegrationService { get; } = new SapIntegrationServiceNoOp();

    public IOnlineServicesConfiguration OnlineServicesConfiguration { get; } = new OnlineServicesConfigurationNoOp();


    /// <summary>
    /// The "SettingsV1" branch casts Settings with "as". If the injected service does not implement
    /// IAnalyzerActivitiesSettingsService, the cast yields null, the conditional access yields null
    /// and the coalescing gives false. If it does, CanLoadSettings decides. Any other name, such as
    /// "WorkflowAnalyzerV5" (true) or "Unknown" (false), falls through to the list lookup.
    /// </summary>
    public bool HasFeature(string name)
        => name switch
        {
            "SettingsV1" => (Settings as IAnalyzerActivitiesSettingsService)?.CanLoadSettings ?? false,
            _ => HasFeatureInternal(name)
        };

    /// <summary>
    /// Static and instance-free, it checks only the fixed list. It therefore returns true for
    /// "SettingsV1" without consulting any settings service.
    /// </summary>
    internal static bool HasFeatureInternal(string name) => SupportedFeatures.Contains(name);

    /// <summary>
    /// Registration reports false and stores nothing, so a client registered here is never called
    /// back.
    /// </summary>
    internal sealed class AiRobotServiceNoOp() : IAiRobotService
    {
        public Task<bool> RegisterAiRobotClient(IAiRobotClient client)
        {
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// Both AddCard overloads return a completed task with a null card id, whatever value
    /// linkedToCurrentWorkflow has. RemoveCard reports false for any id, including one that came
    /// from AddCard.
    /// </summary>
    internal sealed class AutopilotPanelNoOp() : IAutopilotPanel
    {
        public Task<string> AddCard(AutopilotPanelCard card)
        {
            return Task.FromResult(null as string);
        }

        public Task<bool> RemoveCard(string cardId)
        {
            return Task.FromResult(false);
        }

        public Task<string> AddCard(AutopilotPanelCard card, bool linkedToCurrentWorkflow)
        {
            return Task.FromResult(null as string);
        }
    }

    /// <summary>
    /// Every switch here is off. UseConnectionService is nullable but returns false rather than
    /// null. Version is read from the metadata of the assembly that holds this class, so it follows
    /// that assembly's build rather than any host's.
    /// </summary>
    internal sealed class StudioDesignSettingsNoOp : IStudioDesignSettingsService
    {
        public bool ModernBehavior => false;

        public bool? UseConnectionService => false;

        public bool ShowDesignersForPortable => false;

        public string Name => "WorkflowAnalyzer";

        public Version Version => typeof(StudioDesignSettingsNoOp).Assembly.GetName().Version;

        public string Profile => string.Empty;
    }

    /// <summary>
    /// Reports theme type 0 for every call.
    /// </summary>
    internal sealed class ThemeServiceNoOp : IThemeService
    {
        public int GetThemeType() => 0;
    }

    /// <summary>
    /// Each getter returns an empty string except GetProjectType, which returns null, and
    /// GetExpressionLanguage, which returns 0. Callers testing project type for null and other
    /// values for emptiness get different shapes from the same service.
    /// </summary>
    internal sealed class ProjectPropertiesServiceNoOp : IProjectPropertiesService
    {
        public string GetDefaultPackageId() => string.Empty;

        public int GetExpressionLanguage() => 0;

        public string GetProjectDirectory() => string.Empty;

        public string GetProjectId() => string.Empty;

        public string GetProjectName() => string.Empty;

        public string GetTargetFramework()
            => string.Empty;

        public string GetProjectType() => null;
    }

    internal sealed class ProjectDependenciesServiceNoOp : IProjectDependenciesService
    {
        /// <summary>
        /// A new empty dictionary is allocated on each call, so callers may modify it without
        /// affecting later calls.
        /// </summary>
        public IReadOnlyDictionary<string, PackageInfo> GetProjectDependencies() => new Dictionary<string, PackageInfo>();
        /// <summary>
        /// The observer is dropped and never invoked. The returned disposable wraps an empty
        /// action, so disposing it is harmless and can be repeated.
        /// </summary>
        public IDisposable RegisterProjectDependenciesChangedObserver(ProjectDependenciesChangedObserver observer) => new DisposableAction(() => { });
    }

    /// <summary>
    /// Wizard collections passed to Register are discarded.
    /// </summary>
    internal sealed class WizardsServiceNoOp : IWizardsService
    {
        public void Register(WizardCollection collection)
        {
        }
    }

    /// <summary>
    /// Token and URL calls all complete at once with an empty string, never null. Code that only
    /// checks for null sees a token and URL that are present but empty.
    /// </summary>
    internal sealed class AccessProviderNoOp : IAccessProvider
    {
        public Task<string> GetAccessToken(string scope, bool force = false)
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// This overload differs from the one above by a trailing CancellationToken, but the token
        /// is ignored and the result is the same empty string.
        /// </summary>
        public Task<string> GetAccessToken(string scope, bool force = false, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(String.Empty);
        }

        public Task<string> GetResourceUrl(string scope)
        {
            return Task.FromResult(String.Empty);
        }

        public Task<string> GetResourceUrl(string scope, CancellationToken cancellationToken)
        {
            return Task.FromResult(String.Empty);
        }
    }

    /// <summary>
    /// Reports telemetry as disabled, so callers that check IsEnabled first skip sending.
    /// </summary>
    internal sealed class TelemetryServiceNoOp : ITelemetryService
    {
        public bool IsEnabled => false;
    }

    /// <summary>
    /// Both scoping calls ignore their arguments, so no scope-to-activity mapping is recorded.
    /// </summary>
    internal sealed class ScopedActivitiesServiceNoOp : IScopedActivitiesService
    {
        public void SetScopedActivities(Type scopeActivity, IReadOnlyCollection<Type> activitiesCollection)
        {
        }

        public void SetScopedActivity(Type scopeActivity, Type activity)
        {
        }
    }

    /// <summary>
    /// Synonyms supplied for an activity type are discarded.
    /// </summary>
    internal sealed class ActivitySynonymServiceNoOp : IActivitySynonymService
    {
        public void SetActivitySynonyms(Type activity, IReadOnlyCollection<string> synonyms)
        {
        }
    }

    /// <summary>
    /// Returns a completed task holding a default-constructed result, so its fields carry whatever
    /// defaults that type's constructor sets.
    /// </summary>
    internal sealed class SyncObjectsServiceNoOp : ISyncObjectsService
    {
        public Task<SyncObjectsShowWizardResult> ShowWizard(SyncObjectsShowWizardArgs args)
        {
            return Task.FromResult(new SyncObjectsShowWizardResult());
        }
    }

    /// <summary>
    /// Marking an activity as attended records nothing.
    /// </summary>
    internal sealed class AttendedActivityServiceNoOp : IAttendedActivityService
    {
        public void SetActivityAttended(Type activity)
        {
        }
    }

    /// <summary>
    /// All three Register overloads discard the factory delegate, so a registered factory is never
    /// invoked.
    /// </summary>
    internal sealed class ActivityFactoryRepositoryNoOp : IActivityFactoryRepository
    {
        public void Register<T>(Func<string, T> activityFactory, string activityDataId)
            where T : Activity
        {
        }

        public void Register(Type activityType, Func<string, Activity> activityFactory, string activityDataId)
        {
        }

        public void Register(RegisterArgs registerArgs)
        {
        }
    }

    /// <summary>
    /// The two install methods do nothing. GetExtensionStatus completes with null, so callers
    /// reading the status must handle a null result.
    /// </summary>
    internal sealed class ExtensionsInstallerServiceNoOp : IExtensionsInstallerService
    {
        public void InstallExcelAddIn()
        {
        }

        public void InstallExtension(string extensionName)
        {
        }

        public Task<ExtensionStatusData> GetExtensionStatus(string extensionName)
        {
            return Task.FromResult<ExtensionStatusData>(null);
        }
    }

    /// <summary>
    /// Exclusive scope registrations are discarded.
    /// </summary>
    internal sealed class ExclusiveScopedActivitiesServiceNoOp : IExclusiveScopedActivitiesService
    {
        public void AddExclusiveScopedActivities(Type scopeActivity, IReadOnlyCollection<Type> exclusiveActivitiesCollection)
        {
        }
    }

    /// <summary>
    /// Unlike most types here, this one holds state in three auto-properties. The state only lives
    /// as long as a single instance, because the outer property builds a new one on each read.
    /// </summary>
    internal sealed class MockActivityServiceNoOp : IMockActivityService
    {
        public Action<ModelItem, Activity> OnSurroundWithMock { get; set; }

        public Func<Activity, Dictionary<string, Activity>> OnGetMockActivityInfo { get; set; }

        public Type MockActivityType { get; set; }
    }

    /// <summary>
    /// Whatever keys are asked for, the result is a new empty dictionary, so a lookup of any
    /// requested key finds nothing.
    /// </summary>
    internal sealed class OrganizationalSettingsServiceNoOp : IOrganizationalSettingsService
    {
        public Task<Dictionary<string, object>> GetSettingsAsync(IEnumerable<string> keys, CancellationToken ct = default)
        {
            return Task.FromResult(new Dictionary<string, object>());
        }
    }


    /// <summary>
    /// The window operations do nothing. GetMainWindowHandle returns IntPtr.Zero, which callers can
    /// compare against to tell that no window is present.
    /// </summary>
    internal sealed class WindowOperationsServiceNoOp : IWindowOperationsService
    {
        public void DisableMainWindow()
        {
        }

        public void EnableMainWindow()
        {
        }

        public IntPtr GetMainWindowHandle()
        {
            return IntPtr.Zero;
        }

        public void MaximizeMainWindow()
        {
        }

        public void MinimizeMainWindow()
        {
        }

        public void RestoreMainWindow()
        {
        }
    }

    internal sealed class PackageBindingsServiceNoOp : IPackageBindingsService
    {
        public void AddPackageBindingMetadata(PackageBindingMetadata packageBindingMetadata)
        {
        }
    }

    /// <summary>
    /// AssetApiService is expression-bodied too, so nested reads through OrchestratorApiService
    /// build two new objects each time.
    /// </summary>
    internal sealed class OrchestratorApiServiceNoOP : IOrchestratorApiService
    {
        public IAssetApiService AssetApiService => new AssetApiServiceNoOp();
    }

    /// <summary>
    /// Completes with a null folder id, so callers cannot resolve a current folder.
    /// </summary>
    internal sealed class OrchestratorFolderServiceNoOp : IOrchestratorFolderService
    {
        public Task<long?> GetCurrentOrchestratorFolderId()
        {
            return Task.FromResult<long?>(null);
        }
    }

    /// <summary>
    /// Edition and user info are both null. The handler passed to RegisterUserInfoHandler is
    /// dropped and never invoked with updates.
    /// </summary>
    internal sealed class LicenseApiServiceNoOP : ILicenseApiService
    {
        public string GetLicenseEdition()
        {
            return null;
        }

        public UserInfo GetUserInfo()
        {
            return null;
        }

        public void RegisterUserInfoHandler(Action<UserInfo> userInfoStateHandler)
        {
        }
    }

    internal sealed class StudioBusyServiceNoOp : IStudioBusyService
    {
        public Task<IStudioBusyScope> Begin(string status)
        {
            throw new NotImplementedException();
        }

        public Task<IStudioBusyScope> Begin(ApiBusyArgs args)
        {
            throw new NotImplementedException();
        }

        public Task SetStatus(string status)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class ActivityTriggerServiceNoOp : IActivityTriggerService
    {
        public bool IsEnabled()
        {
            throw new NotImplementedException();
        }

        public void SetData(Type activityType, TriggerData triggerData)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class LocalTriggersServiceNoOp : ILocalTriggersService
    {
        public bool IsSupported()
        {
            throw new NotImplementedException();
        }

        public Task<List<TriggerMetadata>> GetLocalTriggers()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// All three asset queries complete with an empty sequence, whatever the top count, request
    /// parameters or folder.
    /// </summary>
    internal sealed class AssetApiServiceNoOp : IAssetApiService
    {
        public Task<IEnumerable<string>> GetAssets(AssetRequestParameters requestParameters, string folder = null)
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public Task<IEnumerable<string>> GetAssets(int top, string folder = null)
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public Task<IEnumerable<string>> GetAssetFolders(int top)
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }
    }

    /// <summary>
    /// Both methods return their input unchanged. For example, ExpandString("abc") returns "abc"
    /// and a null input returns null, so expressions reach the analyzer unexpanded.
    /// </summary>
    internal sealed class DesignTimeExpressionExpanderServiceNoOp : IDesignTimeExpressionExpanderService
    {
        public string ExpandString(string originalExpression)
        {
            return originalExpression;
        }

        public string GenerateDynamicString(string originalValue)
        {
            return originalValue;
        }
    }

    internal sealed class ScreenshotStorageServiceNoOp : IScreenshotStorageService
    {
        public Task DeleteImageAsync(string imageName)
        {
            throw new NotImplementedException();
        }

        public Task<System.IO.Stream> ReadImageAsync(string imageName)
        {
            throw new NotImplementedException();
        }

        public Task SaveImageAsync(string imageName, System.IO.Stream content)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class ArgumentServiceNoOp : IArgumentService, ILocationValidationService
    {
        public ArgumentInfo CreateArgument(CreateArgumentArgs args)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ArgumentInfo> GetArguments(Func<Type, bool> filter = null)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ArgumentInfo> GetArguments(GetArgumentsArgs args)
        {
            throw new NotImplementedException();
        }

        public NameValidations GetNameValidations(string name)
        {
            throw new NotImplementedException();
        }

        public bool RemoveArgument(ArgumentInfo argument)
        {
            throw new NotImplementedException();
        }

        public ArgumentInfo RenameArgument(ArgumentInfo argument, string newName)
        {
            throw new NotImplementedException();
        }

        public ArgumentInfo SetDefaultValue(ArgumentInfo argument, string expression)
        {
            throw new NotImplementedException();
        }

        public ArgumentInfo SetIsRequired(ArgumentInfo argument, bool isRequired)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class VariableServiceNoOp : IVariableService, ILocationValidationService
    {
        public VariableInfo CreateVariable(CreateVariableArgs args)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<GlobalVariableInfo> GetGlobalVariables()
        {
            throw new NotImplementedException();
        }

        public NameValidations GetNameValidations(string name)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<VariableInfo> GetVariables(Activity anchor, Func<Type, bool> filter = null)
        {
            throw new NotImplementedException();
        }

        public bool RemoveVariable(VariableInfo variable)
        {
            throw new NotImplementedException();
        }

        public VariableInfo RenameVariable(VariableInfo variable, string newName)
        {
            throw new NotImplementedException();
        }

        public VariableInfo SetDefaultValue(VariableInfo variable, string expression)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class DialogServiceNoOp : IDialogService
    {
        public Task<int> ShowMessage(Dialog message)
        {
            throw new NotImplementedException();
        }

        public Task<T> ShowMessage<T>(CustomWebDialog<T> customDialog)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class UIConnectionServiceNoOp : IUIConnectionService
    {
        public Task<string> StartAsync(ConnectionStartArgs args)
        {
            throw new NotImplementedException();
        }
    }

    internal sealed class ExpressionEditorFactoryNoOp : IExpressionEditorServiceFactory
    {
        public ISimpleExpressionEditorService Create(CreateArgs createArgs)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The three async methods complete with empty collections. RegisterFormObserver returns null
    /// rather than a disposable, so a caller that disposes the result must check for null first.
    /// </summary>
    internal class FormsServiceNoOp : IDesignFormsService
    {
        public async Task<IReadOnlyCollection<FormEventDefinition>> GetAvailableEvents(FormMetadata form)
        {
            return [];
        }

        public IDisposable RegisterFormObserver(FormObserverArgs args)
        {
            return null;
        }

        public async Task<IReadOnlyCollection<FormFieldDefinition>> GetAvailableFields(FormMetadata form)
        {
            return [];
        }

        public async Task<IReadOnlyCollection<FormMetadata>> GetAvailableForms()
        {
            return [];
        }

        public string GetFormPath(FormMetadata form)
        {
            return null;
        }

        /// <summary>
        /// Completes with a null form, the same outcome a caller would see if no form were created.
        /// </summary>
        public Task<FormMetadata> StartNewFormWizard()
        {
            return Task.FromResult((FormMetadata)null);
        }

        /// <summary>
        /// Follows the Try pattern: metadata is set to null and the call reports false for every
        /// form id.
        /// </summary>
        public bool TryGetFormMetadata(FormSourceId formId, out FormMetadata metadata)
        {
            metadata = null;
            return false;
        }

        public void NotifyFormSelected(FormMetadata form)
        {
        }

        public void RegisterFormEventTriggerFactory(FormEventTriggerFactory factory)
        {
        }

        /// <summary>
        /// Returns an Error carrying an empty message, so a caller that checks this result before
        /// starting the wizard sees a failure with no text to show.
        /// </summary>
        public Result CanStartNewFormWizard()
        {
            return new Error(string.Empty);
        }
    }

    internal class DotnetRuntimeNoOp : IDotnetRuntime
    {
        public IReadOnlyDictionary<string, string> EnvironmentVariables => throw new NotImplementedException();

        public string DotnetCliPath => throw new NotImplementedException();

        public void AddEnvironmentVariablesTo(ProcessStartInfo processStartInfo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reports every widget type and widget feature as unsupported.
    /// </summary>
    internal sealed class WidgetSupportInfoServiceNoOp : IWidgetSupportInfoService
    {
        public bool IsWidgetFeatureSupported(string widgetFeature)
        {
            return false;
        }

        public bool IsWidgetSupported(string widgetType)
        {
            return false;
        }
    }

    /// <summary>
    /// IsActive is a get-only auto-property that is never assigned, so it reads false. The observer
    /// is dropped, and the returned disposable runs an empty action.
    /// </summary>
    internal sealed class SapIntegrationServiceNoOp : ISapIntegrationService
    {
        public bool IsActive { get; }

        public IDisposable RegisterStatusChangedObserver(SapIntegrationStatusChangedObserver observer)
        {
            return new DisposableAction(() => { });
        }
    }

    /// <summary>
    /// Both properties are get-only and never assigned, so Orchestrator and StudioWeb read null.
    /// </summary>
    internal sealed class OnlineServicesConfigurationNoOp : IOnlineServicesConfiguration
    {
        public IOrchestratorConfiguration Orchestrator { get; }
        public IStudioWebConfiguration StudioWeb { get; }
    }

    /// <summary>
    /// Task.FromResult(false) is returned through the non-generic Task type. Callers get an
    /// already-completed task and cannot see the false value, and no package is installed.
    /// </summary>
    internal sealed class PackageManagementServiceNoOp : IPackageManagementService
    {
        public Task InstallPackageAsync(PackageInstallRequest package)
        {
            return Task.FromResult(false);
        }

        public Task InstallPackagesAsync(IReadOnlyCollection<PackageInstallRequest> packages)
        {
            return Task.FromResult(false);
        }
    }
}
