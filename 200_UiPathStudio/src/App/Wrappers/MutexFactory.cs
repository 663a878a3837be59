using System.Threading;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Wrappers
{
    public sealed class MutexFactory : IMutexFactory
    {
        public IMutex Create(bool initiallyOwned, string name, ref bool createdNew)
        {
            var mutex = new Mutex(initiallyOwned, name, out createdNew);
            return new MutexWrapper(mutex, initiallyOwned && createdNew);
        }

        private sealed class MutexWrapper : IMutex
        {
            private readonly Mutex _mutex;
            private bool _owned;

            public MutexWrapper(Mutex mutex, bool owned)
            {
                _mutex = mutex;
                _owned = owned;
            }

            public bool WaitOne(int millisecondsTimeout)
            {
                try
                {
                    return _owned = _mutex.WaitOne(millisecondsTimeout);
                }
                catch (AbandonedMutexException)
                {
                    // The last holder ended without releasing it: it is held now.
                    return _owned = true;
                }
            }

            public void Dispose()
            {
                if (_owned)
                {
                    _owned = false;
                    _mutex.ReleaseMutex();
                }

                _mutex.Dispose();
            }
        }
    }
}
