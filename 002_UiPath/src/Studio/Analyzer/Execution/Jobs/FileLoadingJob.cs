/*
 * Loads one workflow file through the injected loader and, if the load succeeds, queues a parser
 * job as the next step. The job creates one ParsingCompleted completion source and passes it to
 * that parser job, so code holding this job can await the parsed workflow model. FileName must be
 * set before the job runs. A cancellation raised while loading returns a cancelled result instead
 * of propagating.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Workflow.Interfaces;
using System.Diagnostics;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    internal class FileLoadingJob : JobBase
    {
        private readonly IFileLoader _fileLoader;
        private readonly ParserJob.Factory _parserFactory;
        private readonly IProjectSummary _projectSummary;

        public delegate FileLoadingJob Factory(ITicket ticket, IProjectSummary projectSummary);

        public TaskCompletionSource<IWorkflowModel> ParsingCompleted;

        public string FileName { get; set; }

        public FileLoadingJob(IFileLoader fileLoader, ParserJob.Factory parserFactory, ITicket ticket, IProjectSummary projectSummary) : base(ticket)
        {
            _fileLoader = fileLoader;
            _parserFactory = parserFactory;
            _projectSummary = projectSummary;
            ParsingCompleted = new TaskCompletionSource<IWorkflowModel>();
        }

        protected override ExecutionResult ExecuteInternal()
        {
            // An empty string fails here as well as null, and both raise ArgumentNullException.
            if (string.IsNullOrEmpty(FileName))
            {
                throw new ArgumentNullException(nameof(FileName));
            }

            LoadFileResult loadFileResult;
            try
            {
                loadFileResult = _fileLoader.LoadFile(FileName, Ticket.CancellationToken);
            }
            catch (OperationCanceledException)
            {
                return ExecutionResult.Cancelled();
            }

            // The loader's messages are copied into the result on success and on failure alike.
            var result = new ExecutionResult { Messages = loadFileResult.Messages, AffectedJob = this, ErrorLevel = TraceLevel.Off };
            if (loadFileResult.HasErrors)
            {
                result.HasErrors = true;
            }
            else
            {
                // The parser job receives the same ParsingCompleted source, so completing it is
                // left to that job. When loading fails, no parser job is created and this method
                // does not complete the source.
                var parseJob = _parserFactory(Ticket, _projectSummary, ParsingCompleted);
                parseJob.LoadResult = loadFileResult;
                result.NextJobs.Add(parseJob);
            }

            return result;
        }
    }
}
