using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Resources.Extensions
{
    public static class UserTypeExtensions
    {
        /// <summary>
        /// Whether the user is one person (a local or a directory user), not a group.
        /// </summary>
        public static bool IsIndividual(this UserType userType)
            => userType == UserType.User || userType == UserType.DirectoryUser;
    }
}
