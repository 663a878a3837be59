using System.Collections.Concurrent;
using System.Threading;
using Abp.Dependency;
using Castle.Core;

namespace UiPath.Orchestrator.Core.Audit
{
    /// <summary>
    /// Keeps the current auditor per logical call flow. Only a string key flows with the async
    /// context; the auditor lives in a static dictionary under that key, so child flows that
    /// inherit the key resolve to the same auditor, and a replacement is seen by every flow that
    /// shares the key.
    /// </summary>
    public class CallContextAuditorProvider : IAuditorProvider, ITransientDependency
    {
        private static readonly AsyncLocal<string> ContextKey = new AsyncLocal<string>();
        private static readonly ConcurrentDictionary<string, IAuditor> AuditorDictionary = new ConcurrentDictionary<string, IAuditor>();

        /// <summary>
        /// Not injected by the container: the auditor is only ever set by the code.
        /// </summary>
        [DoNotWire]
        public IAuditor Current
        {
            get { return GetCurrentAuditor(); }
            set { SetCurrentAuditor(value); }
        }

        private static IAuditor GetCurrentAuditor()
        {
            var key = ContextKey.Value;
            if (key == null)
            {
                return null;
            }

            // The key is still there but another flow that shares it has cleaned up: free it.
            if (!AuditorDictionary.TryGetValue(key, out var auditor))
            {
                ContextKey.Value = null;
                return null;
            }

            return auditor;
        }

        private static void SetCurrentAuditor(IAuditor value)
        {
            var key = ContextKey.Value;
            if (value == null)
            {
                // Removes the auditor for every flow that shares the key.
                if (key != null)
                {
                    AuditorDictionary.TryRemove(key, out _);
                    ContextKey.Value = null;
                }

                return;
            }

            // An existing key keeps its name and takes the new auditor; else the auditor's Id is
            // the key.
            if (key != null)
            {
                AuditorDictionary.AddOrUpdate(key, value, (k, v) => value);
            }
            else
            {
                ContextKey.Value = value.Id;
                AuditorDictionary.TryAdd(value.Id, value);
            }
        }
    }
}
