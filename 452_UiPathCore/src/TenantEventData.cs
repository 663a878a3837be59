/*
 * Base event carrying a tenant id that only derived types can set, which they do in their
 * constructors.
 */
using Abp.Events.Bus;

namespace UiPath.Core
{
	public class TenantEventData : EventData
	{
		public int TenantId { get; protected set; }
	}
}
