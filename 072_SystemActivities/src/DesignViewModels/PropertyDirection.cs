/*
 * Direction of a property's data flow: none, in, out or both.
 */
namespace System.Activities.DesignViewModels;

public enum PropertyDirection
{
    None,
    In,
    Out,
    InOut
}
