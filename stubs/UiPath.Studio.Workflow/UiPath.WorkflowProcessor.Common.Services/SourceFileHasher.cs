// Stand-in for the workflow processor's source-file hashing (UiPath.WorkflowProcessor.Common.Services). The
// database server only registers it: no job calls it.
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.WorkflowProcessor.Common.Services;

public sealed class SourceFileHasher : ISourceFileHashingService
{
}
