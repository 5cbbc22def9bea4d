/*
 * Streams the trigger models stored for each requested workflow, one result per trigger-reference
 * record, with no filtering beyond the workflow-file match in QueryReferenceJobBase.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public sealed class QueryTriggerModelJob(IJobContext context, QueryTriggerModelArgs queryArgs, IDbService database, IDbPathService dbPathService)
        : QueryReferenceJobBase<QueryTriggerModelArgs, QueryTriggerModelResult, TriggerReferenceDbRecord>(context, queryArgs, database, dbPathService)
    {
        public delegate IDbQueryJob<QueryTriggerModelResult> Factory(IJobContext context, QueryTriggerModelArgs queryArgs);
        
        /// <summary>
        /// Never returns null, so every record found yields a result carrying its invoker file name
        /// and trigger models.
        /// </summary>
        protected override QueryTriggerModelResult CreateResult(TriggerReferenceDbRecord record) => new()
        {
            InvokerFileName = record.InvokerFileName,
            TriggerModels = record.TriggerModels,
        };

        protected override bool FilterResult(TriggerReferenceDbRecord record) => true;
    }
}
