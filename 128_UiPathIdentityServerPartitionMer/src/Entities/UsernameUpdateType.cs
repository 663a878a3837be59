/*
 * Kinds of account a username update applies to, stored as a string elsewhere.
 */
namespace UiPath.IdentityServer.PartitionMerge.Entities;

public enum UsernameUpdateType
{
    RobotAccount = 0,
    Group = 1
}
