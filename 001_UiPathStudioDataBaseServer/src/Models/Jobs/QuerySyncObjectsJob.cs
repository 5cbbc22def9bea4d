/*
 * Streams, for each activity-reference record of the requested workflows, a result listing only
 * references that support sync objects, each wrapped in a SyncObject, together with the invoker
 * file name. Record lookup and the workflow filter come from QueryReferenceJobBase.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public sealed class QuerySyncObjectsJob(IJobContext context, QuerySyncObjectsArgs queryArgs, IDbService database, IDbPathService dbPathService)
        : QueryReferenceJobBase<QuerySyncObjectsArgs, QuerySyncObjectsResult, ActivityReferenceDbRecord>(context, queryArgs, database, dbPathService)
    {
        public delegate IDbQueryJob<QuerySyncObjectsResult> Factory(IJobContext context, QuerySyncObjectsArgs queryArgs);

        /// <summary>
        /// Never returns null, so a record whose references all lack sync object support still
        /// yields a result with an empty References list.
        /// </summary>
        protected override QuerySyncObjectsResult CreateResult(ActivityReferenceDbRecord record) => new()
        {
            References = new List<SyncObject>(record.References
                .Where(r => r.SupportsSyncObjects)
                .Select(r => new SyncObject
                {
                    Activity = r
                })),
            InvokerFileName = record.InvokerFileName
        };

        protected override bool FilterResult(ActivityReferenceDbRecord record) => true;
    }
}
