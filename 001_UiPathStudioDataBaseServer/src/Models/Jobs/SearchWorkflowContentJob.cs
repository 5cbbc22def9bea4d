/*
 * Runs a fuzzy text search over one workflow's stored model and returns the hits as a
 * SearchWorkflowContentResult for each database record. Execute stores the search text, tag set,
 * options and cancellation token in fields, then hands control to the base query job, and
 * CreateResult calls Search for each record. Search loads the file's stored activity references
 * from the database into a SearchContext, then scans workflow arguments, the activity tree and
 * imported namespaces, each pass switched on by an entry in the tag set. Activity-level hits are
 * kept only when the element can be tied to a stored activity reference, first by platform id and
 * otherwise by its position in the walk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.DataAccess;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.Studio.DataBaseServer.Shared;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;
using UiPath.Studio.App.Search;
using WalkContext = UiPath.Studio.DataBaseServer.Services.Workflow.WorkflowModelWalker.WalkContext;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models;
using UiPath.Shared;


namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    /// <summary>
    /// Each pass below is switched on by a string in _searchTags ("Property", "Variable",
    /// "PropertyArgument", "DesignerActivity", "Activity", "Import", or any of the three argument
    /// directions), so an empty tag set yields no matches.
    /// </summary>
    public sealed class SearchWorkflowContentJob : QueryReferenceJobBase<SearchWorflowContentArgs, SearchWorkflowContentResult, WorkflowDbRecord>
    {
        #region Properties

        /// <summary>
        /// Kept so the recursive activity walk can check the cancellation token; it is null until
        /// Execute runs.
        /// </summary>
        private IJobExecuteArgs<SearchWorkflowContentResult> _args;
        private SearchOptions _searchOptions;
        /// <summary>
        /// Never null after Execute, because a missing tag set from the query args is replaced with
        /// an empty set.
        /// </summary>
        private HashSet<string> _searchTags;
        private string _searchText;


        /// <summary>
        /// State for searching one record: the parent chain of the walk, the lookup maps filled by
        /// InitSearchContext, and the matches collected so far.
        /// </summary>
        private sealed class SearchContext
        {
            /// <summary>
            /// Parents are pushed and popped in SearchThroughChildren, so the position it reports
            /// for an element depends on the walk having entered through that element's ancestors.
            /// </summary>
            public WalkContext WalkContext = new WalkContext();
            public Dictionary<string, ActivityReference> ActiveActivitiesMap { get; internal set; }
            public Dictionary<string, ActivityReference> InactiveActivitiesMap { get; internal set; }
            public List<SearchMatch> Matches { get; } = new List<SearchMatch>();

            /// <summary>
            /// Leaves the result null for a null or empty id, and otherwise looks only in the
            /// active map; the positional fallback lives in ResolveActivityReference.
            /// </summary>
            internal void TryGetActivityReference(string id, out ActivityReference activityReference)
            {
                activityReference = null;

                if (!string.IsNullOrEmpty(id) && ActiveActivitiesMap.TryGetValue(id, out var activeActivity))
                {
                    activityReference = activeActivity;
                }
            }
        }

        #endregion
        #region Constructors

        public SearchWorkflowContentJob(IJobContext context, SearchWorflowContentArgs queryArgs, IDbService database, IDbPathService dbPathService)
            : base(context, queryArgs, database, dbPathService)
        {
        }

        /// <summary>
        /// Creates the job from only a context and query args, so the database and path services
        /// the constructor also needs must come from whatever supplies this delegate.
        /// </summary>
        public delegate IDbQueryJob<SearchWorkflowContentResult> Factory(IJobContext context, SearchWorflowContentArgs queryArgs);

        #endregion

        #region Methods

        public override void Execute(IJobExecuteArgs<SearchWorkflowContentResult> args)
        {
            // These fields must be set before base.Execute, since the search helpers read them
            // while records are processed.
            _searchText = QueryArgs.SearchString;
            _searchTags = QueryArgs.SearchTags ?? new HashSet<string>();
            _searchOptions = QueryArgs.SearchOptions;
            _args = args;

            base.Execute(args);
        }

        /// <summary>
        /// Returns null (the default for a class) when no activity reference is found; the match is
        /// then dropped instead of added, which is why callers use null-conditional access on the
        /// result.
        /// </summary>
        private T AddElementSearchMatch<T>(SearchContext searchContext, IWorkflowElement element, string name, string internalName, string matchedContent, double fuzzyIndex) where T : ActivitySearchMatch, new()
        {
            var match = CreateMatch<T>(name, internalName, matchedContent, fuzzyIndex);

            // the worker model identifier 
            string activityId = element.GetId();
            var activityReference = ResolveActivityReference(searchContext, element, activityId);

            if (activityReference != null)
            {
                match.Activity = activityReference;
                searchContext.Matches.Add(match);

                return match;
            }

            return default;
        }

        /// <summary>
        /// Tries the platform id in the active map first; if that fails, the element's walk
        /// position, as a string, is looked up among activities that have no platform id. Both
        /// lookups failing gives null.
        /// </summary>
        private static ActivityReference ResolveActivityReference(SearchContext searchContext, IWorkflowElement element, string id)
        {

            searchContext.TryGetActivityReference(id, out var activityReference);

            if (activityReference == null)
            {
                var position = searchContext.WalkContext.GetWalkPosition(element);

                if (position != null)
                {
                    searchContext.InactiveActivitiesMap.TryGetValue(position.ToString(), out activityReference);
                }
            }
            return activityReference;
        }

        /// <summary>
        /// MatchedContent is not the raw content: TextSearchUtils builds it from the search text,
        /// the content and the search options.
        /// </summary>
        private T CreateMatch<T>(string name, string internalName, string matchedContent, double fuzzyIndex) where T : SearchMatch, new()
        {
            return new T
            {
                FuzzyIndex = fuzzyIndex,
                Name = name,
                InternalName = internalName,
                MatchedContent = UiPath.Studio.App.Search.TextSearchUtils.GetMatchLineWithEllipsis(_searchText, matchedContent, _searchOptions)
            };
        }

        /// <summary>
        /// Records without a workflow model give null, and so does any exception thrown during the
        /// search, after it is traced.
        /// </summary>
        protected override SearchWorkflowContentResult CreateResult(WorkflowDbRecord record)
        {
            if (record?.WorkflowModel == null)
                return null;

            try
            {
                var references = Search(record);

                return new SearchWorkflowContentResult()
                {
                    References = references,
                    InvokerFileName = record.FileName
                };
            }
            catch (Exception e)
            {
                e.Trace(nameof(SearchWorkflowContentJob));
            }

            return null;
        }

        protected override bool FilterResult(WorkflowDbRecord record)
        { 
            // Every record is passed on to CreateResult; all filtering happens during the search
            // itself.
            return true; 
        }

        private void InitSearchContext(WorkflowDbRecord record, SearchContext searchContext)
        {
            //open a single dbdriver connection for the remainder of this operation
            using var context = _database.CreateContext(true);

            // The lookup uses the record's InvokerFileName, while the result reports FileName.
            var activities = context.FindAllRecordsForFile<ActivityReferenceDbRecord>(record.InvokerFileName)
                                    .SelectMany(s => s.References)
                                    .ToList();

            // Keys by platform id, keeps the first reference when several share one, and drops
            // references without an id; e.g. two references with id "A" and one with an empty id
            // give a map holding only the first "A".
            var activeActivitiesMap = activities
                .Select(r => (Activity: r, PositionalId: r.Id.GetPlatformId()))
                .GroupBy(p => p.PositionalId)
                .Select(g => g.First())
                .Where(p => !string.IsNullOrEmpty(p.PositionalId))
                .ToDictionary(p => p.PositionalId, p => p.Activity);

            // help finding the activity by position for inactive activities 
            var inactiveActivitiesMap = activities.Where(r=>string.IsNullOrEmpty(r.Id?.GetPlatformId())).ToDictionary(r => r.PositionalId, r => r);

            searchContext.ActiveActivitiesMap = activeActivitiesMap;
            searchContext.InactiveActivitiesMap = inactiveActivitiesMap;
        }

        private bool IsMatch(string content, out double matchIndex)
        {
            // Both thresholds are passed straight to FuzzySearch; matchIndex is the score that
            // later decides sort order.
            return FuzzySearch.IsFuzzyEqual(content, _searchText, out matchIndex, _searchOptions, 0.89, 0.8);
        }

        private List<SearchMatch> Search(WorkflowDbRecord record)
        {
            var searchContext = new SearchContext();

            var workflowModel = record.WorkflowModel.Unwrap<WorkflowModel>();

            // Must run before any search pass, because AddElementSearchMatch reads both maps.
            InitSearchContext(record, searchContext);

            // Workflow argument matches are added first and are sorted in with the activity
            // matches later; import matches, added last, come after every sort.
            SearchWorkflowArguments(workflowModel, searchContext);
            SearchActivities(workflowModel.Root, searchContext);
            SearchImports(workflowModel.ImportedNamespaces, searchContext);

            return searchContext.Matches;
        }

        private void SearchActivities(IActivityModel activity, SearchContext searchContext)
        {
            if (activity == null)
                return;

            // Checked once per activity, so a cancelled search stops descending at the next
            // activity and returns the matches found so far.
            if (_args.CancellationToken.IsCancellationRequested)
                return;

            // The order of these passes sets the order in which matches are added before sorting.
            SearchProperties(activity, searchContext);
            SearchVariables(activity, searchContext);
            SearchPropertyArguments(activity, searchContext);
            SearchDesignerActivities(activity, searchContext);
            SearchThroughChildren(activity, searchContext);
        }

        private void SearchNonActivity(IWorkflowElement element, SearchContext searchContext)
        {
            // Non-activity elements use the "Activity" tag for their display name, while
            // activities' display names are searched under "DesignerActivity".
            if (_searchTags.Contains("Activity") && IsMatch(element.DisplayName, out var fuzzyIndex))
            {
                AddElementSearchMatch<ActivityDisplayNameMatch>(searchContext, element, element.DisplayName, null, element.DisplayName, fuzzyIndex);
            }

            if (_searchTags.Contains("PropertyArgument"))
            {
                // Only elements that expose expressions are checked; for each matching expression,
                // its display name becomes the match name and its defined expression is copied
                // onto the match.
                if (element is IExpressionContainer container)
                {
                    foreach (var expression in container.GetExpressions())
                    {
                        if (IsMatch(expression.DefinedExpression, out double expFuzzyIndex))
                        {
                            this.AddElementSearchMatch<ActivityPropertyMatch>(searchContext, element, expression.DisplayName, null, expression.DefinedExpression, expFuzzyIndex)
                                ?.DefinedExpression = expression.DefinedExpression;
                        }
                    }
                }
            }

            // Recursing through SearchThroughChildren keeps the walk context's parent chain in
            // step for deeper elements.
            SearchThroughChildren(element, searchContext);
        }

        private void SearchThroughChildren(IWorkflowElement element, SearchContext searchContext)
        {
            // Pushing before the children and popping after keeps the walk position of each child
            // relative to its parent; an unmatched push or pop would shift every later position
            // lookup.
            searchContext.WalkContext.PushParent(element);

            foreach (var item in element.GetChildren() ?? Enumerable.Empty<IWorkflowElement>())
            {
                if (item is IActivityModel model)
                {
                    SearchActivities(model, searchContext);
                }
                else
                {
                    SearchNonActivity(item, searchContext);
                }
            }

            searchContext.WalkContext.PopParent();

            // searching finished, order by fuzzy index
            searchContext.Matches.Sort((a, b) => b.FuzzyIndex.CompareTo(a.FuzzyIndex));
        }

        /// <summary>
        /// Checks a single string and adds at most one match of type T for the activity.
        /// </summary>
        private void SearchActivityMiscContent<T>(IActivityModel activity, string name, string content, SearchContext searchContext) where T : ActivitySearchMatch, new()
        {
            if (IsMatch(content, out var fuzzyIndex))
            {
                AddElementSearchMatch<T>(searchContext, activity, name, null, content, fuzzyIndex);
            }
        }

        private void SearchDesignerActivities(IActivityModel activity, SearchContext searchContext)
        {
            if (!_searchTags.Contains("DesignerActivity"))
                return;

            // Display name and toolbox name are tested separately, so one activity can give two
            // matches, both named with its display name.
            SearchActivityMiscContent<ActivityDisplayNameMatch>(activity, activity.DisplayName, activity.DisplayName, searchContext);
            SearchActivityMiscContent<ActivityToolboxNameMatch>(activity, activity.DisplayName, activity.ToolboxName, searchContext);
        }

        private void SearchImports(IReadOnlyCollection<string> importedNamespaces, SearchContext searchContext)
        {
            if (!_searchTags.Contains("Import"))
                return;

            // Imports are not tied to any activity reference, so each hit is added directly with
            // its tag set here.
            foreach (var item in importedNamespaces)
            {
                if (IsMatch(item, out var fuzzyIndex))
                {
                    var match = new NamespaceImportMatch()
                    {
                        Name = item,
                        FuzzyIndex = fuzzyIndex,
                        SearchTag = "Import",
                        MatchedContent = item,
                    };
                    searchContext.Matches.Add(match);
                }
            }
        }

        private void SearchProperties(IActivityModel activity, SearchContext searchContext)
        {
            if (!_searchTags.Contains("Property"))
                return;

            // Only top-level properties are read here; nested properties are reached by the
            // overload's recursion.
            var properties = activity.Properties;

            foreach (var item in properties ?? Enumerable.Empty<IPropertyModel>())
            {
                SearchProperties(activity, item, searchContext);
            }
        }

        private void SearchProperties(
            IActivityModel activity,
            IPropertyModel property,
            SearchContext searchContext)
        {
            // Display name and expression are tested separately, so a property can give two
            // matches; empty strings are skipped before fuzzy matching.
            foreach (var content in new string[] { property.DisplayName, property.DefinedExpression })
            {
                if (!string.IsNullOrEmpty(content) && IsMatch(content, out var fuzzyIndex))
                {
                    var match = AddElementSearchMatch<ActivityPropertyMatch>(searchContext, activity, property.DisplayName, (property as IMemberModelInternal)?.Name, content, fuzzyIndex);
                    match?.DefinedExpression = property.DefinedExpression;
                }
            }

            // Arguments nested in a property are searched whenever "Property" is in the tag set,
            // and their matches are tagged "PropertyArgument".
            foreach (var item in property.Arguments ?? Enumerable.Empty<IArgumentModel>())
            {
                SearchVariableMatches<ActivityPropertyMatch>(activity, item, searchContext, m => m.SearchTag = "PropertyArgument");
            }

            // Recursion follows nested properties to any depth, all reported against the same
            // activity.
            foreach (var item in property.Properties ?? Enumerable.Empty<IPropertyModel>())
            {
                SearchProperties(activity, item, searchContext);
            }
        }

        private void SearchPropertyArguments(IActivityModel activity, SearchContext searchContext)
        {
            if (!_searchTags.Contains("PropertyArgument"))
                return;

            var arguments = activity.Arguments;

            foreach (var item in arguments ?? Enumerable.Empty<IArgumentModel>())
            {
                SearchVariableMatches<ActivityPropertyMatch>(activity, item, searchContext, m => m.SearchTag = "PropertyArgument");
            }
        }

        /// <summary>
        /// Each of the three strings can give its own match; the callback runs only for matches
        /// that were actually added, after DefinedExpression is filled.
        /// </summary>
        private void SearchVariableMatches<T>(
            IActivityModel activity,
            IVariableModel model,
            SearchContext searchContext,
            Action<T> callback = null) where T : ActivitySearchMatch, new()
        {
            foreach (var content in new string[] { model.DisplayName, model.DefinedExpression, model.DefaultValue })
            {
                if (!string.IsNullOrEmpty(content) && IsMatch(content, out var fuzzyIndex))
                {
                    var match = AddElementSearchMatch<T>(searchContext, activity, model.DisplayName, (model as IMemberModelInternal)?.Name, content, fuzzyIndex);
                    // An unresolved activity reference means nothing was added, so the expression
                    // copy and the callback are skipped.
                    if (match == null)
                        continue;

                    match.DefinedExpression = model.DefinedExpression;

                    callback?.Invoke(match);
                }
            }
        }

        private void SearchVariables(IActivityModel activity, SearchContext searchContext)
        {
            if (!_searchTags.Contains("Variable"))
                return;

            var variables = activity.Variables;

            foreach (var item in variables ?? Enumerable.Empty<IVariableModel>())
            {
                // No callback is passed, so variable matches keep whatever SearchTag the match
                // type provides.
                SearchVariableMatches<ActivityVariableMatch>(activity, item, searchContext);
            }
        }

        private void SearchWorkflowArguments(IWorkflowModel workflowModel, SearchContext searchContext)
        {
            // Any one of the three direction tags switches the pass on, and then every workflow
            // argument is checked whatever its direction.
            if (!_searchTags.Contains("InArgument") && !_searchTags.Contains("OutArgument") && !_searchTags.Contains("InOutArgument"))
                return;

            foreach (var item in workflowModel.Arguments ?? Enumerable.Empty<IArgumentModel>())
            {
                SearchWorkflowArguments(item, searchContext);
            }
        }

        private void SearchWorkflowArguments(IArgumentModel model, SearchContext searchContext)
        {
            foreach (var content in new string[] { model.DisplayName, model.DefinedExpression, model.DefaultValue })
            {
                if (!string.IsNullOrEmpty(content) && IsMatch(content, out var fuzzyIndex))
                {
                    // Workflow arguments belong to the workflow rather than to an activity, so the
                    // match is built with CreateMatch and always added, without an activity
                    // lookup.
                    var match = CreateMatch<WorkflowArgumentMatch>(model.DisplayName, (model as IMemberModelInternal)?.Name, content, fuzzyIndex);
                    match.Direction = model.Direction;
                    match.DefinedExpression = model.DefinedExpression;

                    searchContext.Matches.Add(match);
                }
            }
        }

        #endregion
    }

}
