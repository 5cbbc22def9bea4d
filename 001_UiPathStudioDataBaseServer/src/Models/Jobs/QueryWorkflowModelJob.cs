/*
 * Loads the stored model of each requested workflow by its file id and streams one result per
 * path, in the order of QueryArgs.Workflows. Unlike the reference queries, it looks records up one
 * by one with FindById instead of a filtered Find, and it does not remove duplicate paths. A
 * missing record still yields a result, carrying a localized load error in place of model data.
 */
using System.Diagnostics;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public sealed class QueryWorkflowModelJob : JobBase, IDbQueryJob<QueryWorkflowModelResult>
    {
        public delegate IDbQueryJob<QueryWorkflowModelResult> Factory(IJobContext context, QueryWorkflowModelArgs queryArgs);

        public QueryWorkflowModelArgs QueryArgs { get; }
        
        private readonly IDbService _dataBase;
        private readonly IDbRecordFactory _dbRecordFactory;
        private readonly IDbPathService _dbPathService;

        public QueryWorkflowModelJob(IJobContext context, QueryWorkflowModelArgs queryArgs, IDbService dataBase, IDbRecordFactory dbRecordFactory, IDbPathService dbPathService) : base(context)
        {
            QueryArgs = queryArgs;
            _dataBase = dataBase;
            _dbRecordFactory = dbRecordFactory;
            _dbPathService = dbPathService;
        }

        public UpdateRequiredType UpdateRequiredType => UpdateRequiredType.Parse;
        
        public void Execute(IJobExecuteArgs<QueryWorkflowModelResult> args)
        {
            using var context = _dataBase.CreateContext();
            
            foreach (var filePath in QueryArgs.Workflows)
            {
                // A fresh result for each path, so data from one workflow never carries into the
                // next.
                var result = new QueryWorkflowModelResult();
                var record = context.FindById<DataAccess.Models.WorkflowDbRecord>(_dbPathService.GetFileId(filePath));
                if (record != null)
                {
                    result.CopyFrom(record);
                }
                else
                {
                    // A missing record does not stop the loop; it is traced and reported through
                    // Error, with the path formatted into the message.
                    Trace.TraceError($"No workflow record found for {filePath}");
                    result.Error = string.Format(LocalizationResources.strings.FileLoadError, filePath);
                }

                // Set after CopyFrom, so the requested path is what callers see, and set in the
                // error case too.
                result.FileName = filePath;

                args.OnPartialResultAvailable(result);
            }

        }
    }
}
