/*
 * Runs the stages that follow argument validation. Each Execute method passes its action to
 * LoggingManager.Execute in a new child of the one parent scope this object holds, so the stages
 * log as siblings.
 */
using System;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.Logging
{
    /// <summary>The stages that follow argument validation, run one after the other in the same parent scope.</summary>
    public class PreCompileStages
    {
        private readonly LoggingScope _parentScope;

        internal PreCompileStages(LoggingScope parentScope)
        {
            _parentScope = parentScope;
        }

        public PreCompileStages ExecuteLoadDependencies(Action<LoggingScope> action) => Run("LoadDependencies", Categories.Loading, action);

        public PreCompileStages ExecuteXamlListBuilder(Action<LoggingScope> action) => Run("XamlListBuilder", Categories.Preprocessing, action);

        public PreCompileStages ExecuteLoadXamlDependencies(Action<LoggingScope> action) => Run("LoadXamlDependencies", Categories.Loading, action);

        private PreCompileStages Run(string stage, Categories category, Action<LoggingScope> action)
        {
            LoggingManager.Execute(_parentScope, stage, category, action);
            // Returning this lets calls chain, as in
            // ExecuteLoadDependencies(a).ExecuteXamlListBuilder(b), so stages run in call order;
            // an exception from a stage skips the rest of the chain.
            return this;
        }
    }
}
