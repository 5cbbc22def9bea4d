// Stand-in for the analyzer SDK's inspection objects: the read-only model of a project, its workflows and
// their activities that rules inspect.
namespace UiPath.Studio.Analyzer.Models;

public interface IInspectionObject
{
    string DisplayName { get; }
}

public interface IFileModel : IInspectionObject
{
    string RelativePath { get; }
}

public interface IWorkflowModel : IFileModel
{
    IReadOnlyCollection<IArgumentModel> Arguments { get; }
    IReadOnlyCollection<string> ImportedNamespaces { get; }
    IActivityModel Root { get; }
    IProjectSummary Project { get; }
}

public interface IVariableContainer : IWorkflowElement
{
    IReadOnlyCollection<IVariableModel> Variables { get; }
}

public interface IActivityModel : IVariableContainer
{
    string Id { get; }
    string Type { get; }
    IReadOnlyCollection<IArgumentModel> Arguments { get; }
    IReadOnlyCollection<IPropertyModel> Properties { get; }
    IReadOnlyCollection<IActivityModel> Children { get; }
    IActivityModel Parent { get; }
    IActivityContext Context { get; }
    /// <summary>
    /// These members have bodies here, so an activity model class may leave them out. It then
    /// reports no internal properties and no object references, a null toolbox name, false for both
    /// Supports flags and a null PackageBindings, which throws if it is enumerated without a null
    /// check.
    /// </summary>
    IReadOnlyCollection<IPropertyModel> InternalProperties => [];
    string ToolboxName => null;
    bool SupportsSyncObjects => false;
    bool SupportsObjectReferences => false;
    IReadOnlyCollection<string> ObjectReferences => [];
    IEnumerable<UiPath.Studio.Activities.Api.PackageBindings.PackageBindingModel> PackageBindings => null;
}

public interface IActivityContext
{
    IReadOnlyCollection<IVariableModel> Variables { get; }
    IReadOnlyCollection<IArgumentModel> WorkflowArguments { get; }
    /// <summary>
    /// A context class that does not define DelegateArguments gets an empty list from this stub
    /// rather than the delegate's arguments.
    /// </summary>
    IReadOnlyCollection<IArgumentModel> DelegateArguments => [];
    IProjectSummary Project { get; }
}

public interface IMemberModel
{
    string DisplayName { get; }
    string Type { get; }
    string DefinedExpression { get; }
    /// <summary>
    /// A member model that does not define HasLiteralExpression reports false in this stub,
    /// whatever its DefinedExpression holds.
    /// </summary>
    bool HasLiteralExpression => false;
}

public interface IVariableModel : IMemberModel
{
    string DefaultValue { get; }
}

public enum ArgumentDirection
{
    None,
    In,
    Out,
    InOut,
    Property
}

public interface IArgumentModel : IVariableModel
{
    ArgumentDirection Direction { get; }
}

public interface IPropertyModel : IMemberModel
{
    IReadOnlyCollection<IPropertyModel> Properties { get; }
    IReadOnlyCollection<IArgumentModel> Arguments { get; }
}

public interface IFlowchartModel : IActivityModel
{
    IFlowNodeModel StartNode { get; }
    IReadOnlyCollection<IFlowNodeModel> Nodes { get; }
}

public interface IFlowNodeModel
{
    string DisplayName { get; }
    IReadOnlyCollection<IConnection> OutConnections { get; }
    IReadOnlyCollection<IConnection> InConnections { get; }
    IActivityModel ChildActivity { get; }
    IMemberModel Expression { get; }
    IFlowchartModel Owner { get; }
}

public interface IConnection
{
    string KeyType { get; }
    string KeyExpression { get; }
    IFlowNodeModel Node { get; }
}

public interface IStateMachineModel : IActivityModel
{
    IStateModel InitialState { get; }
    IReadOnlyCollection<IStateModel> States { get; }
}

public interface IStateModel : IVariableContainer
{
    IActivityContext Context { get; }
    IActivityModel Entry { get; }
    IActivityModel Exit { get; }
    IReadOnlyCollection<ITransition> Transitions { get; }
    IStateMachineModel Owner { get; }
    bool IsFinal { get; }
}

public interface ITransition
{
    string DisplayName { get; }
    IStateModel From { get; }
    IStateModel To { get; }
    IActivityModel Action { get; }
    IMemberModel Condition { get; }
    IActivityModel Trigger { get; }
}

public interface ITryCatchModel : IActivityModel
{
    IEnumerable<ICatchBlockModel> Catches { get; }
    IActivityModel TryBlock { get; }
    IActivityModel FinallyBlock { get; }
}

public interface ICatchBlockModel
{
    string DisplayName { get; }
    string ExceptionType { get; }
    IActivityModel Activity { get; }
}

public interface IIfElseModel : IActivityModel
{
    IActivityModel ThenBlock { get; }
    IActivityModel ElseBlock { get; }
}

public interface ISwitchModel : IActivityModel
{
    IEnumerable<ICaseModel> Cases { get; }
    IActivityModel Default { get; }
}

public interface ICaseModel
{
    string CaseExpression { get; }
    string DisplayName { get; }
    IActivityModel Activity { get; }
}

public interface IPickModel : IActivityModel
{
    IEnumerable<IPickBranchModel> PickBranches { get; }
}

public interface IPickBranchModel
{
    string DisplayName { get; }
    IActivityModel Trigger { get; }
    IActivityModel Action { get; }
}

public interface IDependency
{
    string Name { get; }
}

public interface IPackageReference : IDependency
{
    string Version { get; }
    string FullPath { get; }
    IReadOnlyCollection<string> Assemblies { get; }
}

public interface IWebServiceRerefence : IDependency
{
    string WebDocumentUri { get; }
    string WebServiceType { get; }
    IReadOnlyCollection<string> Assemblies { get; }
}

public interface IObjectBrowserSummary
{
    bool HasObjectsInLocalSource { get; }
    IReadOnlyCollection<string> LibraryPaths { get; }
    IReadOnlyCollection<IDependency> ClientDependencies { get; }
    IReadOnlyCollection<IDependency> RegisteredObjectBrowserDependencies { get; }
}

public interface ICodeSourceFileModel : IFileModel
{
}

public interface IProjectSummary : IInspectionObject
{
    string Directory { get; }
    IReadOnlyCollection<string> FileNames { get; }
    IReadOnlyCollection<IDependency> Dependencies { get; }
    IReadOnlyCollection<string> EntryPoints { get; }
    IReadOnlyCollection<string> IgnoredFiles { get; }
    IReadOnlyCollection<string> TestCases { get; }
    IReadOnlyCollection<Activities.Api.Analyzer.InspectionObjects.ITemplateModel> Templates { get; }
    IObjectBrowserSummary ObjectBrowserSummary { get; }
    IReadOnlyCollection<string> Tags { get; }
    string ProjectOutputType { get; }
    string ProjectProfileType { get; }
    string ExpressionLanguage { get; }
    bool RequiresUserInteraction { get; }
    bool SupportsPersistence { get; }
    bool HasModernBehavior { get; }
    string EntryPointName { get; }
    string ProjectFilePath { get; }
    string ExceptionHandlerWorkflowName { get; }
    string AutomationHubIdeaUrl { get; }
}

public interface IProjectModel : IProjectSummary
{
    IWorkflowModel EntryPoint { get; }
    IWorkflowModel ExceptionHandlerWorkflow { get; }
    IReadOnlyCollection<IWorkflowModel> Workflows { get; }
    IReadOnlyCollection<ICodeSourceFileModel> CodeSourceFiles { get; }
    IReadOnlyCollection<IWorkflowModel> SkippedWorkflows { get; }
}
