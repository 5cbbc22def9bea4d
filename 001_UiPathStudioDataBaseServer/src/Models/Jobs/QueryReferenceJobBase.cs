/*
 * Streams one result for each database record tied to a set of requested workflow files. The
 * constructor picks which record field identifies the workflow file. BuildFindArgs then asks
 * AddQueryFilter to add an In filter over the file ids from QueryArgs.Workflows. Execute walks the
 * found records inside one database context, passing each through FilterResult and then
 * CreateResult. Null results are dropped and the rest go to OnPartialResultAvailable as soon as
 * they are built, not collected first.
 */
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using UiPath.Shared.Workflow;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public abstract class QueryReferenceJobBase<TArgs, TResult, TRecord> : JobBase, IDbQueryJob<TResult>
        where TArgs : DataBaseParseArgs
        where TRecord : IInvokerWorkflowId
    {

        /// <summary>
        /// Defaults to the document key, so a record matches by its own id; when TRecord implements
        /// IHasChunkId the constructor switches this to InvokerFileName.
        /// </summary>
        private readonly string _workflowFileFieldName = "_id";

        /// <summary>
        /// Create the result, or return null if the record should be skipped.
        /// </summary>
        protected abstract TResult CreateResult(TRecord record);

        protected readonly IDbService _database;
        protected readonly IDbPathService _dbPathService;

        protected QueryReferenceJobBase(IJobContext context, TArgs queryArgs, IDbService database, IDbPathService dbPathService)
            : base(context)
        {
            _database = database;
            _dbPathService = dbPathService;
            QueryArgs = queryArgs;
            // Checked on the type argument, not on any instance, so one field choice holds for
            // every record this job reads.
            if (typeof(IHasChunkId).IsAssignableFrom(typeof(TRecord)))
            {
                _workflowFileFieldName = nameof(IInvokerWorkflowId.InvokerFileName);
            }
        }

        public TArgs QueryArgs { get; }
        public UpdateRequiredType UpdateRequiredType => UpdateRequiredType.Parse;

        public virtual void Execute(IJobExecuteArgs<TResult> args)
        {
            // The context is disposed when Execute returns, after the loop has consumed every
            // record from Find.
            using var context = _database.CreateContext();

            foreach (var record in context.Find<TRecord>(BuildFindArgs()))
            {
                // Derived jobs can drop a record here before CreateResult is built; the base
                // version accepts all.
                if (!FilterResult(record))
                {
                    continue;
                }

                var result = CreateResult(record);
                // A null from CreateResult means skip, so callers only ever receive non-null
                // partial results.
                if (result is not null)
                {
                    args.OnPartialResultAvailable(result);
                }
            }
        }

        protected virtual void AddQueryFilter(CustomFindArgs<TRecord> args)
        {
            // Paths become file ids here, and duplicates are removed in WrapAsBsonArray, so two
            // paths mapping to the same id give one array entry.
            var workflows = QueryArgs.Workflows.Select(_dbPathService.GetFileId);
            args.AddFilter(q => q.Where(Query.In(_workflowFileFieldName, WrapAsBsonArray(workflows))));
        }

        protected virtual bool FilterResult(TRecord record) => true;

        private static BsonArray WrapAsBsonArray(IEnumerable<string> workflows) =>
            new(workflows.Distinct().Select(id => new BsonValue(id)));

        private CustomFindArgs<TRecord> BuildFindArgs()
        {
            var args = new CustomFindArgs<TRecord>();
            AddQueryFilter(args);
            return args;
        }
    }
}
