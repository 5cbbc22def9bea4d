/*
 * Starts the command-line compiler. It configures console output and logging style, registers
 * services, resolves a `CommandLineCompiler` and hands it the raw arguments. `RunCompiler` parses
 * the arguments into one of two option types and runs the matching entry point. Exceptions and
 * parse errors are turned into negative exit codes, and `Main` reports the final code to the
 * tracing scope and to the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CommandLine;
using UiPath.ActivityCompiler.CommandLine.Configuration;
using UiPath.ActivityCompiler.CommandLine.Interfaces;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.ActivityCompiler.Exceptions;
using UiPath.ActivityCompiler.Logging;
using UiPath.ActivityCompiler.Properties;
using UiPath.Packaging.E2ETracing;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.WorkflowProcessor.CommandLine.Common;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.CommandLine
{
    internal static class Program
    {
        private const int ErrorExitCode = -1;
        private const int SuccessExitCode = 0;
        /// <summary>
        /// Distinct code that lets callers tell a missing-name C# error apart from other failures.
        /// </summary>
        private const int NameDoesNotExistCSharpCompilationErrorExitCode = -2;

        private static void Main(string[] args)
        {
            var exitCode = SuccessExitCode;
            // The tracing scope wraps the whole run so its status can be set from the final exit
            // code.
            using (var e2eScope = MainE2EScope.Create().SetMain())
            {
                LoggingManager.ExecuteMain(scope =>
                {
                    try
                    {
                        // Setting the output encoding can throw an IO error, for example when no
                        // usable console is attached. The error is logged and the run goes on.
                        Console.OutputEncoding = Encoding.UTF8;
                    }
                    catch (System.IO.IOException e)
                    {
                        scope.Logger.WriteError(e.Message);
                    }

                    // A first argument of "studio" in any letter case switches logging to JSON
                    // messages; otherwise console output gets colors and trace flushing after
                    // every write.
                    if (args.Length != 0 && (args[0] ?? string.Empty).ToLower() == "studio")
                    {
                        Logger.LogJsonMessages = true;
                    }
                    else
                    {
                        Trace.AutoFlush = true;
                        Logger.UseColorsForConsoleMessages = true;
                    }

                    // register interfaces
                    using var serviceLocator = ServiceLocator.New();
                    {
                        // Register Studio Model interfaces
                        ServiceRegistry.Register(serviceLocator);

                        using var consoleTracer = new WorkflowProcessorConsoleTraceListener { TraceOutputOptions = TraceOptions.None };
                        // `RunCompiler` catches its own exceptions, so `exitCode` is always
                        // assigned here once the call returns.
                        exitCode = RunCompiler(consoleTracer, scope, serviceLocator.ResolveType<CommandLineCompiler>(), args);
                    }

                    e2eScope.Activity?.SetStatus(exitCode == SuccessExitCode ? ActivityStatusCode.Ok : ActivityStatusCode.Error);
                });
            }

            // The process exits only after the scopes above are disposed, so logging and tracing
            // can finish first.
            Environment.Exit(exitCode);
        }

        internal static int RunCompiler(TraceListener consoleTracer, LoggingScope scope, ICommandLineCompiler commandLineCompiler, string[] args)
        {
            try
            {
                // The listener is added for this run only and removed in `finally`, even when
                // parsing or compilation throws.
                Trace.Listeners.Add(consoleTracer);
                // Each option type maps to its own entry point, and both return 0 when they finish
                // without throwing. Parse failures go to `HandleParseError`, which always returns
                // -1.
                return Parser.Default.ParseArguments<CommandLineOptions, StudioOptions>(args)
                    .MapResult(
                        (CommandLineOptions opts) =>
                        {
                            commandLineCompiler.RunCompiler(scope, opts);
                            return SuccessExitCode;
                        },
                        (StudioOptions opts) =>
                        {
                            commandLineCompiler.RunCompilerWithFile(scope, opts);
                            return SuccessExitCode;
                        },
                        (errs) => HandleParseError(scope, errs)
                    );
            }
            catch (AggregateException e)
            {
                // An `AggregateException` is handled separately so that each inner exception is
                // logged and can affect the exit code.
                return HandleAggregateException(scope.Logger, e);
            }
            catch (Exception e)
            {
                return LogExceptionAndGetExitCode(scope.Logger, e);
            }
            finally
            {
                Trace.Listeners.Remove(consoleTracer);
            }
        }

        /// <summary>
        /// Keeps the lowest code across all inner exceptions. If any inner one is a missing-name
        /// compilation error, the result is -2 because -2 is below -1; otherwise it is -1.
        /// </summary>
        private static int HandleAggregateException(Logger logger, AggregateException e)
        {
            var retCode = ErrorExitCode;
            e.Handle(ex =>
            {
                var errorCode = LogExceptionAndGetExitCode(logger, ex);
                if (errorCode < retCode)
                {
                    retCode = errorCode;
                }

                // Returning true marks every inner exception as handled, so `Handle` does not
                // rethrow.
                return true;
            });

            return retCode;
        }

        private static int LogExceptionAndGetExitCode(Logger logger, Exception ex)
        {
            LogException(logger, ex);
            if (ex is NameDoesNotExistCSharpCompilationException)
            {
                return NameDoesNotExistCSharpCompilationErrorExitCode;
            }

            return ErrorExitCode;
        }

        private static void LogException(Logger logger, Exception e)
        {
            // Workflow-processor exceptions carry user-facing messages, so only the message is
            // logged. Other exceptions are logged in full with their stack trace.
            if (e is UiPathWorkflowProcessorException)
            {
                logger.WriteError(e.Message);
            }
            else 
            {
                logger.WriteError(e.ToString());
            }
        }

        private static int HandleParseError(LoggingScope scope, IEnumerable<Error> errorsList)
        {
            var finalMessage = scope.Logger.FormatErrorList(Resources.Program_ValidateArguments_InvalidArguments, errorsList.Select(error => error.ToString()).ToList());
            // An empty formatted message is not logged, but the exit code is still an error.
            if (string.IsNullOrEmpty(finalMessage))
            {
                return ErrorExitCode;
            }

            scope.Logger.WriteError(finalMessage, Categories.Initialization);
            return ErrorExitCode;
        }
    }
}
