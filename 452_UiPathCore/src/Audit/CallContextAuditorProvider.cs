/*
 * Keeps the current auditor for each logical execution flow. The logical CallContext holds only a
 * string key, the auditor's Id, and the auditor itself lives in a static ConcurrentDictionary
 * shared by every provider instance. Because logical call-context data flows into async
 * continuations, code running in that flow resolves the same auditor. Setting Current to null
 * removes the dictionary entry and frees the slot. The Set* helpers write into the current
 * auditor's Info and do nothing when there is no auditor or no Info.
 */
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using Castle.Core;
using UiPath.Core.Audit.Interfaces;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Audit
{
    public class CallContextAuditorProvider : IAuditorProvider
	{
		/// <summary>
		/// Keeps the container from filling this property by injection, since its value comes from
		/// the call context.
		/// </summary>
		[DoNotWire]
        public IAuditor Current
        {
            get { return GetCurrentAuditor(); }
            set { SetCurrentAuditor(value); }
        }

        private const string ContextKey = "Ui.Auditor.Current";
        private static readonly ConcurrentDictionary<string, IAuditor> AuditorDictionary = new ConcurrentDictionary<string, IAuditor>();

        public void SetCurrentDisplayName(string displayName)
        {
            if (Current?.Info != null)
            {
                Current.Info.DisplayName = displayName;
            }
        }

        public void SetCurrentEntityId(long entityId)
        {
            if (Current?.Info != null)
            {
                Current.Info.EntityId = entityId;
            }
        }

        public void SetCurrentAuditInfo(string displayName, long entityId)
        {
            SetCurrentDisplayName(displayName);
            SetCurrentEntityId(entityId);
        }

        /// <summary>
        /// Also returns early on a null user, leaving any existing ids unchanged.
        /// </summary>
        public void SetUserAndTenantId(UiUser user)
        {
            if (Current?.Info == null || user == null)
            {
                return;
            }

            Current.Info.TenantId = user.TenantId;
            Current.Info.UserId = user.Id;
        }

        public void SetUserIdToNull()
        {
            if (Current?.Info == null)
            {
                return;
            }

            Current.Info.UserId = default(long?);
        }

        public void SetTenantIdToNull()
        {
            if (Current?.Info == null)
            {
                return;
            }

            Current.Info.TenantId = default(int?);
        }

        private static IAuditor GetCurrentAuditor()
        {
            var key = CallContext.LogicalGetData(ContextKey) as string;

            if (key == null)
            {
                return null;
            }

            // The key can still be in the context after Cleanup has removed the entry through
            // another flow that shares the key. In that case the stale slot is cleared and null is
            // returned.
            if (!AuditorDictionary.TryGetValue(key, out IAuditor auditor))
            {
                CallContext.FreeNamedDataSlot(ContextKey);
                return null;
            }

            return auditor;
        }

        private static void SetCurrentAuditor(IAuditor value)
        {
            if (value == null)
            {
                Cleanup();
                return;
            }

            var key = CallContext.LogicalGetData(ContextKey) as string;
            if (key != null)
            {
                // Replaces the auditor stored under the key the flow already holds. The new
                // auditor's own Id is not used here, so the dictionary key can differ from
                // value.Id.
                AuditorDictionary.AddOrUpdate(key, value, (k, v) => value);
            }
            else
            {
                // First auditor in this flow: its Id becomes the key. If that Id is already in the
                // dictionary, TryAdd keeps the existing entry, and later reads return that entry
                // instead.
                CallContext.LogicalSetData(ContextKey, value.Id);
                AuditorDictionary.TryAdd(value.Id, value);
            }
        }

        private static void Cleanup()
        {
            var key = CallContext.LogicalGetData(ContextKey) as string;

            if (key == null)
            {
                return;
            }

            AuditorDictionary.TryRemove(key, out IAuditor temp);
            // Only this flow's slot is freed. Flows that copied the key keep it until their next
            // read finds no entry and clears it.
            CallContext.FreeNamedDataSlot(ContextKey);
        }
    }
}
