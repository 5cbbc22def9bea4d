namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>
/// Any job whose single result is a read-only collection of TResult.
/// </summary>
public interface IFileHashJobBase<TResult> : IJob<IReadOnlyCollection<TResult>>
{
}
