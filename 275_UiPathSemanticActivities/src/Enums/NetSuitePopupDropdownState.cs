/*
 * States a NetSuite popup dropdown can be in, from None to Completed.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum NetSuitePopupDropdownState
{
    None,
    Searching,
    Selectable,
    Invalid,
    Completed
}
