namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>
/// Same shape as change detection, but its items are FileHashResult.
/// </summary>
public interface IFileHashJob : IFileHashJobBase<FileHashResult>
{
}
