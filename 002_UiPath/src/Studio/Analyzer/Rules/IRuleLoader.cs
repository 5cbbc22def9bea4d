/*
 * Contract for loading analyzer rules and counters for a profile key and exposing them as rules,
 * counters and metadata, either all together or narrowed to one inspection object type, plus coded
 * rules returned as Roslyn diagnostic analyzers.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Diagnostics;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Rules
{
    internal interface IRuleLoader
    {
        void LoadRulesAndCounters(string profileKey);

        IReadOnlyCollection<Rule> GetRules();

        IReadOnlyCollection<Counter> GetCounters();

        IReadOnlyCollection<Metadata> GetMetadata();

        /// <summary>
        /// The type parameter must implement IInspectionObject, the same constraint used by the
        /// generic counter and metadata getters.
        /// </summary>
        IReadOnlyCollection<Rule<T>> GetRules<T>()
            where T : IInspectionObject;

        IReadOnlyCollection<Counter<T>> GetCounters<T>()
            where T : IInspectionObject;

        IReadOnlyCollection<Metadata<T>> GetMetadata<T>()
            where T : IInspectionObject;

        /// <summary>
        /// The file filter is optional and defaults to null when callers pass only a folder.
        /// </summary>
        void SetAdditionalRuleFolder(string additionalRuleFolder, string fileFilter = null);

        DiagnosticAnalyzer[] GetCodedRules();
    }
}
