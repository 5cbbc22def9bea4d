// Stand-in for the designer services the design API names. The analyzer hands packages no-op versions of them
// and calls none, so each is a bare type here.
namespace UiPath.Studio.Activities.Api
{
    /// <summary>
    /// Apart from Error here, ITemplateModel and IExpressionService, every type in this file has no
    /// members, whereas the SDK's service interfaces declare the services' calls. Code built
    /// against this stub can name, pass and cast these types, but it cannot call into them.
    /// </summary>
    public interface IAccessProvider { }
    public interface IActivitySynonymService { }
    public interface IAttendedActivityService { }
    public interface IExtensionsInstallerService { }
    public class ExtensionStatusData { }
    public interface IStudioDesignSettingsService { }
    public interface IDesignTimeExpressionExpanderService { }
    public interface IOrganizationalSettingsService { }
    public interface IWindowOperationsService { }
    public interface IOrchestratorApiService { }
    public interface IAssetApiService { }
    public class AssetRequestParameters { }
    public interface IOrchestratorFolderService { }
    public interface IActivityTriggerService { }
    public class TriggerData { }
    public interface ILocalTriggersService { }
    public class TriggerMetadata { }
    public interface IScreenshotStorageService { }
    public interface IDotnetRuntime { }
    public interface IApiToolboxService { }
    public interface IEntitlementsService { }
    public interface IApiFeatureService { }
    public interface IAutopilotPanel { }
    public class AutopilotPanelCard { }
    public class Result { }
    public class Error : Result
    {
        public Error(string message) => Message = message;
        public string Message { get; }
    }
}

namespace UiPath.Studio.Activities.Api.Activities
{
    public interface IActivityFactoryRepository { }
    public class RegisterArgs { }
}

namespace UiPath.Studio.Activities.Api.Analyzer.InspectionObjects
{
    public interface ITemplateModel
    {
        string Path { get; set; }
    }
}

namespace UiPath.Studio.Activities.Api.BusyService
{
    public interface IStudioBusyService { }
    public interface IStudioBusyScope { }
    public class ApiBusyArgs { }
}

namespace UiPath.Studio.Activities.Api.DialogServices
{
    public interface IDialogService { }
    public class Dialog { }
}

namespace UiPath.Studio.Activities.Api.DialogServices.Web
{
    public class CustomWebDialog<T> { }
}

namespace UiPath.Studio.Activities.Api.DocumentFactory
{
    public interface IDocumentFactoryService { }
}

namespace UiPath.Studio.Activities.Api.ExpressionEditor
{
    public interface IExpressionEditorServiceFactory { }
    public interface ISimpleExpressionEditorService { }
    public class CreateArgs { }
}

namespace UiPath.Studio.Activities.Api.Expressions
{
    public interface IExpressionService
    {
        IReadOnlyList<Token> GetIdentifierAndLiteralList(string expression, string expressionLanguage);
    }
}

namespace UiPath.Studio.Activities.Api.FileService
{
    public interface IFileService { }
}

namespace UiPath.Studio.Activities.Api.Forms
{
    public interface IDesignFormsService { }
    public class FormMetadata { }
    public class FormEventDefinition { }
    public class FormFieldDefinition { }
    public class FormObserverArgs { }
    public class FormSourceId { }
    public class FormEventTriggerFactory { }
}

namespace UiPath.Studio.Activities.Api.Licensing
{
    public interface ILicenseApiService { }
    public class UserInfo { }
}

namespace UiPath.Studio.Activities.Api.Locations
{
    public interface IVariableService { }
    public interface IArgumentService { }
    public interface ILocationValidationService { }
    public class VariableInfo { }
    public class GlobalVariableInfo { }
    public class CreateVariableArgs { }
    public class ArgumentInfo { }
    public class CreateArgumentArgs { }
    public class GetArgumentsArgs { }
    public class NameValidations { }
}

namespace UiPath.Studio.Activities.Api.Mocking
{
    public interface IMockActivityService { }
}

namespace UiPath.Studio.Activities.Api.Morphing
{
    public interface IMorphActivityService { }
}

namespace UiPath.Studio.Activities.Api.MigrateProject
{
    public interface IMigrateProjectService { }
}

namespace UiPath.Studio.Activities.Api.OnlineServices
{
    public interface IOnlineServicesConfiguration { }
    public interface IOrchestratorConfiguration { }
    public interface IStudioWebConfiguration { }
}

namespace UiPath.Studio.Activities.Api.PackageBindings
{
    public interface IPackageBindingsService { }
    public class PackageBindingMetadata { }
}

namespace UiPath.Studio.Activities.Api.PackageManagement
{
    public interface IPackageManagementService { }
    public class PackageInstallRequest { }
}

namespace UiPath.Studio.Activities.Api.Policies
{
    public interface IPoliciesService { }
}

namespace UiPath.Studio.Activities.Api.ProjectProperties
{
    public interface IProjectPropertiesService { }
    public interface IProjectDependenciesService { }
    public class PackageInfo { }
    public class ProjectDependenciesChangedObserver { }
}

namespace UiPath.Studio.Activities.Api.SapIntegration
{
    public interface ISapIntegrationService { }
    public class SapIntegrationStatusChangedObserver { }
}

namespace UiPath.Studio.Activities.Api.ScopedActivities
{
    public interface IScopedActivitiesService { }
    public interface IExclusiveScopedActivitiesService { }
}

namespace UiPath.Studio.Activities.Api.SyncObjects
{
    public interface ISyncObjectsService { }
    public class SyncObjectsShowWizardArgs { }
    public class SyncObjectsShowWizardResult { }
}

namespace UiPath.Studio.Activities.Api.UiConnection
{
    public interface IUIConnectionService { }
    public class ConnectionStartArgs { }
}

namespace UiPath.Studio.Activities.Api.Wizards
{
    public interface IWizardsService { }
    public class WizardCollection { }
}

namespace UiPath.Studio.Activities.Api.Workflow
{
    public interface IWorkflowOperationsService { }
}

namespace UiPath.Studio.Activities.Api.CodeEditor
{
    public interface ICodeEditorService { }
}

namespace UiPath.Studio.Activities.Api.Widgets
{
    public interface IWidgetSupportInfoService { }
}

namespace UiPath.Studio.Activities.Api.AiRobot
{
    public interface IAiRobotService { }
    public interface IAiRobotClient { }
}

namespace UiPath.Studio.Api.Telemetry
{
    public interface ITelemetryService { }
}

namespace UiPath.Studio.Api.Theme
{
    public interface IThemeService { }
}
