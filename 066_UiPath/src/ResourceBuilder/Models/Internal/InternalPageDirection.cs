/*
 * Paging directions: jump to either end, or step one way.
 */
namespace UiPath.ResourceBuilder.Models.Internal;

public enum InternalPageDirection
{
    First,
    Last,
    Next,
    Previous
}
