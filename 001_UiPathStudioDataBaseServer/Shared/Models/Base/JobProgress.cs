namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>Progress of a running job, sent to the client through its callback.</summary>
public sealed class JobProgress
{
    public string OperationName { get; set; }

    public int Progress { get; set; }
}
