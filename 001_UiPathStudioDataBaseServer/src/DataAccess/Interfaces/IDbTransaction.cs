namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

/// <summary>A transaction that rolls back when disposed uncommitted.</summary>
public interface IDbTransaction : IDisposable
{
    void Commit();
}
