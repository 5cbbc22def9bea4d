/*
 * Entry point of the command-line preprocessor. Main opens an end-to-end tracing scope and the
 * main logging scope, picks JSON or colored console logging from the first argument, builds the
 * service locator and passes the arguments to RunPreprocessor. RunPreprocessor attaches a console
 * trace listener while parsing and running. It maps success to exit code 0, and maps parse errors
 * and exceptions to -1 after logging their messages. Main records that code on the tracing
 * activity and exits the process with it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CommandLine;
using UiPath.ActivityPreprocessor.CommandLine.Interfaces;
using UiPath.ActivityPreprocessor.CommandLine.Options;
using UiPath.ActivityPreprocessor.Interfaces;
using UiPath.ActivityPreprocessor.Logging;
using UiPath.ActivityPreprocessor.Properties;
using UiPath.Packaging.E2ETracing;
using UiPath.Studio.Contracts;
using UiPath.WorkflowProcessor.CommandLine.Common;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.CommandLine;

internal static class Program
{
    private const int ErrorExitCode = -1;
    private const int SuccessExitCode = 0;

    static void Main(string[] args)
    {
        // Assigned inside the logging callback and read after it, so the activity status and exit
        // code reflect RunPreprocessor's result.
        var exitCode = SuccessExitCode;
        using (var e2eScope = MainE2EScope.Create().SetMain())
        {
            LoggingManager.ExecuteMain(scope =>
            {
                try
                {
                    // A failure to switch the console to UTF-8 is logged and does not stop the
                    // run.
                    Console.OutputEncoding = Encoding.UTF8;
                }
                catch (System.IO.IOException e)
                {
                    scope.Logger.WriteError(e.Message);
                }

                // The first argument is lowercased, so "Run" or "RUN" also selects JSON log
                // messages; any other first argument, or none, gets auto-flushed trace output and
                // colored console messages.
                if (args.Length > 0 && (args[0] ?? "").ToLower() == CommandLineVerbs.Run)
                {
                    Logger.LogJsonMessages = true;
                }
                else
                {
                    Trace.AutoFlush = true;
                    Logger.UseColorsForConsoleMessages = true;
                }

                var serviceLocator = ActivityPreprocessorServiceFactory.CreateStandaloneActivityPreprocessor();
                using var consoleTracer = new WorkflowProcessorConsoleTraceListener
                {
                    TraceOutputOptions = TraceOptions.None
                };

                serviceLocator.ResolveType<IExecutionTemplateWorkflowGenerator>();
                exitCode = RunPreprocessor(consoleTracer, scope, serviceLocator.ResolveType<IActivityPreprocessor>(), args);
            });
            e2eScope.Activity?.SetStatus(exitCode == SuccessExitCode ? ActivityStatusCode.Ok : ActivityStatusCode.Error);
        }
        // Called after the using block, so the tracing scope is disposed with its status set
        // before the process ends.
        Environment.Exit(exitCode);
    }

    internal static int RunPreprocessor(TraceListener consoleTracer, LoggingScope scope, IActivityPreprocessor activityPreprocessor, string[] args)
    {
        try
        {
            // Added here and removed in finally, so console trace output lasts only for this call.
            Trace.Listeners.Add(consoleTracer);
            // Exceptions from Run inside the success callback propagate out of MapResult into the
            // catch blocks below.
            return Parser.Default.ParseArguments<FileOptions>(args)
                .MapResult(opts =>
                {
                    activityPreprocessor.Run(scope, opts);
                    return SuccessExitCode;
                }, err => HandleParseError(scope, err));
        }
        catch (UiPathLocalizedException e)
        {
            scope.Logger.WriteError(e.Message);
            return ErrorExitCode;
        }
        catch (AggregateException e)
        {
            // Each inner exception's message is logged separately; the aggregate's own message is
            // not.
            foreach (var exception in e.InnerExceptions)
            {
                LogException(scope.Logger, exception);
            }

            return ErrorExitCode;
        }
        catch (Exception e)
        {
            LogException(scope.Logger, e);
            return ErrorExitCode;
        }
        finally
        {
            Trace.Listeners.Remove(consoleTracer);
        }
    }

    private static void LogException(Logger logger, Exception e)
    {
        logger.WriteError(e.Message);
    }

    /// <summary>
    /// Returns -1 in both branches; an empty formatted message only skips the log entry.
    /// </summary>
    private static int HandleParseError(LoggingScope scope, IEnumerable<Error> errorsList)
    {
        var message = scope.Logger.FormatErrorList(Resources.Program_ValidateArguments_InvalidArguments,
            errorsList.Select(error => error.ToString()).ToList());

        if (string.IsNullOrEmpty(message))
        {
            return ErrorExitCode;
        }

        scope.Logger.WriteError(message, Categories.Initialization);
        return ErrorExitCode;
    }
}
