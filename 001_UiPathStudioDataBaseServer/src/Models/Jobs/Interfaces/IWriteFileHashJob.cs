/*
 * An untyped job: Execute gets only a token and a progress callback.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IWriteFileHashJob : IJob
{
}
