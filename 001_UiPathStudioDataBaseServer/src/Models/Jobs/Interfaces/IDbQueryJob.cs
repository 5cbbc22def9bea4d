/*
 * A typed job that carries the update kind it requires: None, Parse or Hash.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

public interface IDbQueryJob<T> : IJob<T>
{
    UpdateRequiredType UpdateRequiredType { get; }
}
