using System;
using System.Activities.Presentation.Metadata;
using System.Linq;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    /// <summary>
    /// The designer's metadata store guards its attribute tables with lock objects of its own; the plug-in
    /// registers activity metadata from background tasks, so before a registration every static lock object
    /// of the store is made one lock, shared by all of them.
    /// </summary>
    public static class MetadataStoreGlobalLock
    {
        private static readonly object GlobalLock = new object();

        /// <summary>Points the store's static lock objects at the one lock; a store without any is left as it is.</summary>
        public static void SyncLockInstances()
        {
            var lockFields = typeof(MetadataStore)
                .GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(object) && !f.IsInitOnly && !f.IsLiteral
                    && f.Name.IndexOf("lock", StringComparison.OrdinalIgnoreCase) >= 0);
            lock (GlobalLock)
            {
                foreach (var field in lockFields)
                {
                    field.SetValue(null, GlobalLock);
                }
            }
        }
    }
}
