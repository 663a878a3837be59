namespace UiPath.TestManagementHub.Common.Configurations;

public enum AuthenticationMethod
{
    /// <summary>
    /// The values start at 1, so a default of 0 matches no named member.
    /// </summary>
    UsernamePasswordFlow = 1,

    ClientCredentialsFlow = 2,

    Auto = 3,
}
