using System;
using System.Collections.Generic;

namespace UiPath.Vision.Hosting
{
    /// <summary>
    /// The ids of the started hosts that no proxy is using.
    /// </summary>
    internal class LocalHostConnectionManager
    {
        private readonly HashSet<Guid> _available = new HashSet<Guid>();

        internal void RegisterAvailableConnection(Guid connId)
        {
            lock (_available)
                _available.Add(connId);
        }

        /// <summary>Takes one idle host id out of the set; false when there is none.</summary>
        internal bool TryTakeAvailableConnection(out Guid connId)
        {
            lock (_available)
            {
                foreach (var id in _available)
                {
                    _available.Remove(id);
                    connId = id;
                    return true;
                }
            }
            connId = Guid.Empty;
            return false;
        }

        internal void UnregisterConnection(Guid connId)
        {
            lock (_available)
                _available.Remove(connId);
        }
    }
}
