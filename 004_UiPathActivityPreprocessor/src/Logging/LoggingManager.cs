/*
 * Runs the preprocessor's steps, each in a child of the scope it is given, logging in the
 * Preprocessing category. ExecuteMain makes the root scope. The load methods that return a scope
 * give back the parent they received, not the child, so the next step can run beside them.
 */
using System;
using System.Diagnostics;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.Logging;

/// <summary>The preprocessor's steps: each runs in a child scope whose start and end (with its duration) are logged.</summary>
public static class LoggingManager
{
    public static void ExecuteMain(Action<LoggingScope> action) => action(new LoggingScope("ActivityPreprocessor"));

    public static void ExecutePreprocessor(LoggingScope scope, Action<LoggingScope> action) => Execute(scope, "Preprocess", action);

    public static void ExecuteLoadStep(LoggingScope scope, Action<LoggingScope> action) => Execute(scope, "Load", action);

    public static LoggingScope ExecuteLoadProjectDependencies(LoggingScope scope, Action<LoggingScope> action)
    {
        Execute(scope, "LoadProjectDependencies", action);
        return scope;
    }

    public static LoggingScope ExecuteLoadWorkflows(LoggingScope scope, Action<LoggingScope> action)
    {
        Execute(scope, "LoadWorkflows", action);
        return scope;
    }

    public static void ExecuteLoadWorkflowDependencies(LoggingScope scope, Action<LoggingScope> action)
        => Execute(scope, "LoadWorkflowDependencies", action);

    private static void Execute(LoggingScope parent, string name, Action<LoggingScope> action)
    {
        var scope = parent.CreateChild(name);
        // The stopwatch starts before the start line is written, so the logged duration includes
        // that write.
        var stopwatch = Stopwatch.StartNew();
        scope.Logger.WriteLine($"{name} started", Categories.Preprocessing);
        // An exception from the action goes to the caller, and no finished line is logged.
        action(scope);
        scope.Logger.WriteLine($"{name} finished in {stopwatch.ElapsedMilliseconds} ms", Categories.Preprocessing);
    }
}
