/*
 * Validates one workflow file. The file is loaded as a DynamicActivity and the assemblies
 * referenced by its expressions are loaded and attached. The light validation service's errors are
 * then stored in ValidationErrors. A file that fails to load, or is not a DynamicActivity, yields
 * a result with no validation errors. Cancellation gives a cancelled result, and any other
 * exception becomes one error entry built by the error source factory.
 */
using System.Activities;
using System.Reflection;
using UiPath.Studio.Analyzer.AssemblyLoading;
using UiPath.Studio.Analyzer.LightValidation;
using UiPath.Studio.Analyzer.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Workflow.Shared.Interfaces;
using UiPath.Studio.Workflow.Shared.Validation;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal sealed class LightValidationJob : JobBase
{
    public delegate LightValidationJob Factory(ITicket ticket, string path);
    private readonly ILightValidationService _lightValidationService;
    private readonly ITextExpressionClassMethods _textExpressionClassMethods;
    private readonly IActivityLoader _activityLoader;
    private readonly IAssemblyLoader _assemblyLoader;
    private readonly string _path;
    /// <summary>
    /// Lazy, so the factory is created only when an exception has to be reported.
    /// </summary>
    private readonly Lazy<IErrorSourceFactoryService> _errorsFactory;

    public LightValidationJob(ILightValidationService lightValidation, ITextExpressionClassMethods textExpression, IActivityLoader activityLoader, IAssemblyLoader assemblyLoader, Lazy<IErrorSourceFactoryService> errorsFactory, ITicket ticket, string path) 
        : base(ticket)
    {
        _lightValidationService = lightValidation;
        _textExpressionClassMethods = textExpression;
        _activityLoader = activityLoader;
        _assemblyLoader = assemblyLoader;
        _path = path;
        _errorsFactory = errorsFactory;
    }

    protected override ExecutionResult ExecuteInternal()
    {
        var executionResult = new ExecutionResult { AffectedJob = this };
        try
        {
            Ticket.CancellationToken.ThrowIfCancellationRequested();
            DynamicActivity dynamicActivity = GetDynamicActivity();
            if (dynamicActivity is not null)
            {
                Ticket.CancellationToken.ThrowIfCancellationRequested();
                var references = _textExpressionClassMethods.GetReferencesForImplementation(dynamicActivity);
                // Referenced assemblies are loaded before listing workflow assemblies, so they can
                // appear in that list.
                _assemblyLoader.LoadAssemblies(references.Select(s => s.AssemblyName).ToList());

                var loadedAssemblies = _assemblyLoader.GetWorkflowAssemblies().ToList();
                // Adds references whose simple name is not already loaded; versions are ignored.
                // Example: loaded {A, B} and references {B, C} give {A, B, C}.
                loadedAssemblies.AddRange(references.Where(a => !loadedAssemblies.Any(loaded => loaded.AssemblyName.Name == a.AssemblyName.Name)));

                // Make sure the current activity references are loaded so we'll be able to do reference resolution
                _textExpressionClassMethods.SetReferencesForImplementation(dynamicActivity, loadedAssemblies);

                // The loader's ResolveAssembly is passed as the callback for resolving assemblies
                // during validation.
                IReadOnlyCollection<ErrorSource> newErrors = _lightValidationService.GetErrors(dynamicActivity, _path, _assemblyLoader.ResolveAssembly);
                executionResult.ValidationErrors = newErrors.ToList();
            }
        }
        catch (OperationCanceledException)
        {
            executionResult = ExecutionResult.Cancelled();
        }
        catch (Exception e)
        {
            // Replaces any errors with a single entry; if the lazy factory yields null, the list
            // holds one null element.
            executionResult.ValidationErrors = new List<ErrorSource>
            {
                _errorsFactory.Value?.CreateErrorSource(e, _path),
            };
        }

        return executionResult;
    }

    /// <summary>
    /// Any load failure, or a loaded activity that is not a DynamicActivity, returns null, so the
    /// job reports nothing instead of failing.
    /// </summary>
    private DynamicActivity GetDynamicActivity()
    {
        try
        {
            return _activityLoader.Load(_path) as DynamicActivity;
        }
        catch
        {
            return null;
        }
    }
}
