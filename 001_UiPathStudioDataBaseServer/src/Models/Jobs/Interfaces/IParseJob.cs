/*
 * A typed job whose result is a read-only collection of ParseJobResult.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IParseJob : IJob<IReadOnlyCollection<ParseJobResult>>
{
}
