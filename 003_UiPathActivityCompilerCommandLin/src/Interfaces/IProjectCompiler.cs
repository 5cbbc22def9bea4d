/*
 * Contract for running the activity compiler under a caller-supplied LoggingScope, from either
 * StudioOptions or CommandLineOptions.
 */
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.CommandLine.Interfaces
{
    public interface IProjectCompiler
    {
        void RunCompilerWithFile(LoggingScope parentScope, StudioOptions opts);
        void RunCompiler(LoggingScope loggingScope, CommandLineOptions programArgs);
    }
}
