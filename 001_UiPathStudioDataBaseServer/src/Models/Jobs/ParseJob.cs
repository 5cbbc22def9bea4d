/*
 * Turns the files reported by change detection into parse results. Each file is parsed into a
 * workflow model inside the project-directory scope, walked, and then given a database record. A
 * file that fails to parse still produces a result, carrying the error message, so one bad file
 * does not stop the batch. All results are delivered together in a single partial-result callback
 * at the end.
 */
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class ParseJob : JobBase, IParseJob
{
    /// <summary>
    /// Callers supply the runtime input and context through this delegate; the parser, walker, path
    /// and record services are filled in as the remaining constructor parameters.
    /// </summary>
    public delegate IParseJob Factory(IEnumerable<DetectChangesResult> input, IJobContext context);

    private readonly IDbPathService _dbPathService;
    private readonly IDbRecordFactory _dbRecordFactory;
    private readonly IEnumerable<DetectChangesResult> _input;
    private readonly IWorkflowModelWalker _modelWalker;
    private readonly IDbParser _parser;

    public ParseJob(IEnumerable<DetectChangesResult> input, IJobContext context, IDbParser parser,
        IWorkflowModelWalker modelWalker, IDbPathService dbPathService, IDbRecordFactory dbRecordFactory) : base(
        context)
    {
        _input = input;
        _parser = parser;
        _modelWalker = modelWalker;
        _dbPathService = dbPathService;
        _dbRecordFactory = dbRecordFactory;
    }

    /// <summary>
    /// Cancellation is checked before each file, so cancelling throws and discards the results
    /// gathered so far. If no file yields a result, the callback is never invoked.
    /// </summary>
    public void Execute(IJobExecuteArgs<IReadOnlyCollection<ParseJobResult>> args)
    {
        var ct = args.CancellationToken;
        var partialResult = new List<ParseJobResult>();

        foreach (var detectChangesResult in _input)
        {
            ct.ThrowIfCancellationRequested();
            var parseResult = ParseFile(detectChangesResult, ct);
            if (parseResult != null)
                partialResult.Add(parseResult);
        }

        if (partialResult.Count > 0)
            args.OnPartialResultAvailable
                ?.Invoke(partialResult);
    }

    private ParseJobResult ParseFile(DetectChangesResult input, CancellationToken ct)
    {
        ParseJobResult jobResult = null;
        var fileName = input.FileName;
        try
        {
            // C# source files produce no result at all, not even an error entry. The match is
            // case-sensitive, so a name ending in ".CS" is parsed.
            if (fileName.EndsWith(".cs")) return null;

            WorkflowModel workflowModel;
            // Only the parse runs inside the scope returned by BeginProjectDirectoryEnvironment;
            // the scope is disposed before the model is walked.
            using (_dbPathService.BeginProjectDirectoryEnvironment())
            {
                workflowModel = _parser.Parse(fileName, _dbPathService.ProjectFolder, ct);
            }

            var walkerResult = _modelWalker.Walk(workflowModel);
            jobResult = new ParseJobResult
            {
                WorkflowModel = workflowModel,
                FileName = fileName,
                WalkerResult = walkerResult,
                DetectChangesResult = input
            };
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(ParseJob));
            jobResult = new ParseJobResult
            {
                Error = ex.Message,
                FileName = fileName,
                DetectChangesResult = input
            };
        }

        // A record is attempted for error results too. If creating it fails, WorkflowRecord stays
        // null, but the result is still returned.
        try
        {
            jobResult.WorkflowRecord = _dbRecordFactory.CreateWorkflowRecord(jobResult);
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        return jobResult;
    }
}
