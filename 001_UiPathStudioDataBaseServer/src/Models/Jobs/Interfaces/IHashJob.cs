/*
 * A typed job whose result type is HashJobResult.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IHashJob : IJob<HashJobResult>
{
}
