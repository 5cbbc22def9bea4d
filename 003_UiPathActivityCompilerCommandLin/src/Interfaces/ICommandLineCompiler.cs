/*
 * Declares two compiler entry points, each run under a logging scope: one for the studio verb's
 * options file and one for the run verb's options.
 */
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.CommandLine.Interfaces
{
    public interface ICommandLineCompiler
    {
        void RunCompilerWithFile(LoggingScope parentScope, StudioOptions opts);
        void RunCompiler(LoggingScope loggingScope, CommandLineOptions programArgs);
    }
}
