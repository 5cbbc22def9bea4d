namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

/// <summary>The cross-process lock on the database file, held while contexts are open.</summary>
public interface IDbAccessLockService
{
    void Pause();

    bool Resume();

    bool WaitForLock();

    void AcquireLease(bool patientWait = false);

    void ReleaseLease();
}
