/*
 * Contract for running one preprocessing pass from parsed command-line options under a parent
 * logging scope.
 */
using UiPath.ActivityPreprocessor.CommandLine.Options;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.CommandLine.Interfaces;

public interface IActivityPreprocessor
{
    void Run(LoggingScope parentScope, FileOptions opts);
}
