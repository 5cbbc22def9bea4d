/*
 * An untyped job: its execute arguments carry a token and progress, but no result callback.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IInitJob : IJob
{
}
