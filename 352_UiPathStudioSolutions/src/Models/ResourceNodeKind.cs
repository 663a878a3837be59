/*
 * Lists the node kinds a resource tree item can report: a root plus four resource types.
 */
namespace UiPath.Studio.Solutions.Models;

public enum ResourceNodeKind
{
    Root,
    Asset,
    Queue,
    Entity,
    Connection
}
