using UiPath.Studio.DataBaseServer.Shared.Models.Base;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>A workflow's stored model (zipped), or the error that kept it from being parsed.</summary>
public sealed class QueryWorkflowModelResult : ParseJobResultBase<BinaryZipValue>
{
}
