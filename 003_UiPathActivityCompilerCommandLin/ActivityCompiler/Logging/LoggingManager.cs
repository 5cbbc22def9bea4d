using System;
using System.Diagnostics;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.Logging
{
    /// <summary>
    /// Runs the compiler's stages, each in its own child logging scope with a line when it starts and one
    /// with its duration when it ends. Exceptions go through to the caller.
    /// </summary>
    public static class LoggingManager
    {
        private const string MainScopeName = "ActivityCompiler";

        public static void ExecuteMain(Action<LoggingScope> action)
        {
            action(new LoggingScope(MainScopeName));
        }

        public static void ExecutePreCompile(LoggingScope parentScope, Action<LoggingScope> action)
        {
            Execute(parentScope, "PreCompile", Categories.Initialization, action);
        }

        public static PreCompileStages ExecuteValidateArguments(LoggingScope parentScope, Action<LoggingScope> action)
        {
            Execute(parentScope, "ValidateArguments", Categories.Initialization, action);
            return new PreCompileStages(parentScope);
        }

        internal static void Execute(LoggingScope parentScope, string stage, Categories category, Action<LoggingScope> action)
        {
            var scope = parentScope.CreateChild(stage);
            scope.Logger.WriteLine($"{stage} started", category);
            var watch = Stopwatch.StartNew();
            action(scope);
            scope.Logger.WriteLine($"{stage} finished in {watch.ElapsedMilliseconds} ms", category);
        }
    }
}
