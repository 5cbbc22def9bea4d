/*
 * A file-hash-style job whose result is a collection of DetectChangesResult.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IDetectChangesJob : IFileHashJobBase<DetectChangesResult>
{
}
