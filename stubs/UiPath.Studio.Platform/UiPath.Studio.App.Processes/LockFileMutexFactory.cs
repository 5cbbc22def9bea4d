// Stand-in for the platform's process helpers (UiPath.Studio.App.Processes): a lock file beside the locked
// file, opened with no sharing, where named system mutexes are not shared across processes.
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Processes;

public sealed class LockFileMutexFactory : IMutexFactory
{
    public IMutex Create(string name) => new LockFileMutex(name + ".lock");

    private sealed class LockFileMutex(string path) : IMutex
    {
        private FileStream _stream;

        public bool TryAcquire()
        {
            try
            {
                _stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _stream = null;
        }
    }
}
