using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UiPath.Robot.Core.Processes
{
    /// <summary>
    /// Keeps the processes started in the child session, so closing its window can warn while any
    /// of them still runs.
    /// </summary>
    public class PiPProcessObserver
    {
        private readonly HashSet<int> _processIds = new HashSet<int>();

        public void Add(int processId)
        {
            lock (_processIds)
                _processIds.Add(processId);
        }

        public bool AllProcessesClosed
        {
            get
            {
                lock (_processIds)
                {
                    _processIds.RemoveWhere(HasExited);
                    return _processIds.Count == 0;
                }
            }
        }

        private static bool HasExited(int processId)
        {
            try
            {
                using (var process = Process.GetProcessById(processId))
                    return process.HasExited;
            }
            catch (System.ArgumentException)
            {
                // No process with this id runs any more.
                return true;
            }
        }
    }
}
