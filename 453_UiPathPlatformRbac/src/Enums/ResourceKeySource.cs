/*
 * Says where the RBAC filter should read a resource's key.
 */
namespace UiPath.Platform.Rbac.Enums;

public enum ResourceKeySource
{
    Route,
    QueryString,
    RbacContext
}
