/*
 * User account kinds, each with a label key that differs from its name; for example, Anonymous
 * shows under the key Trial.
 */
using UiPath.UIAutomationNext.Attributes;

namespace UiPath.Semantic.Activities.Enums;

internal enum UserType
{
    [LocalizedDisplayName("Trial")]
    Anonymous,
    [LocalizedDisplayName("OnPremise")]
    OnPremLoggedIn,
    [LocalizedDisplayName("OnCloud")]
    CloudLoggedIn,
    [LocalizedDisplayName("Auth0OnCloud")]
    Auth0LoggedIn
}
