/*
 * Holds one file's parse output, the walker result, the detected changes and the workflow record,
 * which the write job turns into database records.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public sealed class ParseJobResult : ParseJobResultBase<WorkflowModel>
{
    public WorkflowModelWalkerResult WalkerResult { get; set; }

    public DetectChangesResult DetectChangesResult { get; set; }

    public WorkflowDbRecord WorkflowRecord { get; set; }
}
