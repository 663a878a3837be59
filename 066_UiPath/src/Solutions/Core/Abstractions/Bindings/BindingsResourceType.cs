/*
 * Bindings resource types with explicit numbers, so stored values stay fixed even if members are
 * reordered.
 */
namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// Bindings resource type
/// </summary>
public enum BindingsResourceType
{
    Unknown = 0,
    Queue = 1,
    Asset = 2,
    Bucket = 3,
    Process = 4,
    TaskCatalog = 5,
    Entity = 6,
    Connection = 7,
    TimeTrigger = 8,
    EventTrigger = 9,
    QueueTrigger = 10,
    /// <summary>
    /// Numbers jump from 10 to 15 and then 20; 11–14 and 16–19 are unassigned.
    /// </summary>
    AppsTrigger = 15,
    Property = 20,
    BusinessRule = 21,
    Index = 22,
    App = 23,
    IXP = 24,
    MCPServer = 25,
    MemorySpace = 26, 
}
