/*
 * Finds where one variable is referenced across the requested workflows. Execute first builds the
 * searched variable's id from its name and scope. The scope is workflow-level when ActivityId is
 * null and activity-level otherwise. It stores that id in _id and then runs the base query.
 * FilterResult drops records with no matching reference, and CreateResult keeps only the matching
 * references. Both use IsVariableMatch, which also accepts global variables and constants by id
 * suffix.
 */
using System;
using System.Linq;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public sealed class QueryVariableReferencesJob(IJobContext context, QueryVariableReferencesArgs queryArgs, IDbService database, IDbPathService dbPathService)
        : QueryReferenceJobBase<QueryVariableReferencesArgs, QueryVariableReferencesResult, VariableReferenceDbRecord>(context, queryArgs, database, dbPathService)
    {
        /// <summary>
        /// Set in Execute just before the base loop; IsVariableMatch reads it, so it holds the id
        /// for the current query only.
        /// </summary>
        private string _id;

        public delegate IDbQueryJob<QueryVariableReferencesResult> Factory(IJobContext context, QueryVariableReferencesArgs queryArgs);
        
        public override void Execute(IJobExecuteArgs<QueryVariableReferencesResult> args)
        {
            var name = QueryArgs.VariableName;
            // A null ActivityId means the variable is looked up in workflow scope; otherwise its
            // scope is the given activity.
            LocationReference location = QueryArgs.ActivityId == null ? new WorkflowLocationReference() : new ActivityLocationReference { ActivityId = QueryArgs.ActivityId };

            _id = VariableReference.GetId(location, name);
            base.Execute(args);
        }

        protected override QueryVariableReferencesResult CreateResult(VariableReferenceDbRecord record) => new()
        {
            References = record.References.Where(IsVariableMatch).ToList(),
            InvokerFileName = record.InvokerFileName
        };

        /// <summary>
        /// Records that pass here always give CreateResult at least one reference, so results never
        /// carry an empty list.
        /// </summary>
        protected override bool FilterResult(VariableReferenceDbRecord record) => record.References.Any(IsVariableMatch);

        private bool IsVariableMatch(VariableReference r)
        {
            if (r.Id == _id)
                return true;

            // A global entry only matches a query of the same kind, by checking that its id ends
            // with an id built with no location and the name prefixed by GlobalVariables. or
            // GlobalConstants.
            if (r.VariableType == UiPath.Studio.Contracts.Variables.SearchableVariableType.GlobalVariable && QueryArgs.VariableType == UiPath.Studio.Contracts.Variables.SearchableVariableType.GlobalVariable)
            {
                return r.Id.EndsWith(VariableReference.GetId(null, "GlobalVariables." + QueryArgs.VariableName));
            }
            if (r.VariableType == UiPath.Studio.Contracts.Variables.SearchableVariableType.GlobalConstant && QueryArgs.VariableType == UiPath.Studio.Contracts.Variables.SearchableVariableType.GlobalConstant)
            {
                return r.Id.EndsWith(VariableReference.GetId(null, "GlobalConstants." + QueryArgs.VariableName)); 
            }

            // Any other kind matches only on the exact id computed in Execute.
            return false;
        }
    }
}
