// Stand-in for the designer's workflow validation library (UiPath.Studio.Workflow.Shared.*): turning a loaded
// workflow's validation errors into error sources, and the project-template mapper the analyzer only registers.
using System.Activities;
using System.Activities.Validation;
using System.Reflection;
using UiPath.Studio.Contracts;
using UiPath.Studio.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Workflow.Shared.Interfaces
{
    public interface IErrorSourceFactoryService
    {
        ErrorSource CreateErrorSource(ValidationError validationError, string filePath, string message = null);
        ErrorSource CreateErrorSource(Exception exception, string filePath);
    }

    public interface ITemplateFileInfoToTemplateModelMapper
    {
    }

    public sealed class TemplateFileInfoToTemplateModelMapper : ITemplateFileInfoToTemplateModelMapper
    {
    }
}

namespace UiPath.Studio.Workflow.Shared.Validation
{
    public interface ILightValidationService
    {
        IReadOnlyCollection<ErrorSource> GetErrors(Activity activity, string filePath, Func<AssemblyName, Assembly> assemblyResolver);
    }

    /// <summary>Reports the error the workflow's activity tree gives when its metadata is built.</summary>
    public sealed class LightValidationService : ILightValidationService
    {
        private readonly IErrorSourceFactoryService _errorSourceFactory;

        public LightValidationService(IErrorSourceFactoryService errorSourceFactory) => _errorSourceFactory = errorSourceFactory;

        public IReadOnlyCollection<ErrorSource> GetErrors(Activity activity, string filePath, Func<AssemblyName, Assembly> assemblyResolver)
        {
            try
            {
                WorkflowInspectionServices.CacheMetadata(activity);
                return new List<ErrorSource>();
            }
            catch (Exception exception)
            {
                return new List<ErrorSource> { _errorSourceFactory.CreateErrorSource(exception, filePath) };
            }
        }
    }
}
