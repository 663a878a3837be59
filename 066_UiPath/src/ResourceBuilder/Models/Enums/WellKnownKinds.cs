/*
 * Eighteen resource kinds with no explicit values, numbered 0 to 17 in order, so inserting one
 * mid-list shifts every later number.
 */
using System.Diagnostics;

namespace UiPath.ResourceBuilder.Models.Enums;

public enum WellKnownKinds
{
    Asset,
    Bucket,
    Queue,
    Trigger,
    Process,
    App,
    AppVersion,
    Entity,
    ChoiceSet,
    Connection,
    TaskCatalog,
    Webhook,
    Package,
    BusinessRule,
    Index,
    MCPServer,
    MemorySpace,
    IntegrationService
}
