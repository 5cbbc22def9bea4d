// Stand-in for the platform's wrappers (UiPath.Studio.Contracts.Wrappers): cross-process locks by name.
namespace UiPath.Studio.Contracts.Wrappers;

public interface IMutexFactory
{
    /// <summary>A lock named after <paramref name="name"/> (a file path), not yet taken.</summary>
    IMutex Create(string name);
}

public interface IMutex : IDisposable
{
    /// <summary>Takes the lock; false when another process holds it.</summary>
    bool TryAcquire();
}
