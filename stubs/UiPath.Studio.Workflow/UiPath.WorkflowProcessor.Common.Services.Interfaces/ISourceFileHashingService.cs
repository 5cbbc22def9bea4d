// Stand-in for the workflow processor's source-file hashing (UiPath.WorkflowProcessor.Common.Services.Interfaces).
namespace UiPath.WorkflowProcessor.Common.Services.Interfaces;

public interface ISourceFileHashingService
{
}
