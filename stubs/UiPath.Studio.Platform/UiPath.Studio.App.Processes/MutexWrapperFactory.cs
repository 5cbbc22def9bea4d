// Stand-in for the platform's process helpers (UiPath.Studio.App.Processes): a named system mutex (Windows).
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Processes;

public sealed class MutexWrapperFactory : IMutexFactory
{
    public IMutex Create(string name) => new MutexWrapper(@"Global\" + name.Replace('\\', '_').Replace(':', '_'));

    private sealed class MutexWrapper(string name) : IMutex
    {
        private Mutex _mutex;

        public bool TryAcquire()
        {
            _mutex = new Mutex(false, name);
            try
            {
                if (_mutex.WaitOne(0))
                    return true;
            }
            catch (AbandonedMutexException)
            {
                return true;
            }

            _mutex.Dispose();
            _mutex = null;
            return false;
        }

        public void Dispose()
        {
            if (_mutex == null)
                return;
            _mutex.ReleaseMutex();
            _mutex.Dispose();
            _mutex = null;
        }
    }
}
