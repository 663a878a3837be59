namespace UiPath.TestManagementHub.Common.Configurations;

public enum AuthenticationMethod
{
    /// <summary>
    /// The values start at 1, so a default of 0 matches no named member.
    /// </summary>
    UsernamePasswordFlow = 1,

    ClientCredentialsFlow = 2,

    Auto = 3,

    /// <summary>
    /// Set by installation: the service signs in to the orchestrator itself.
    /// </summary>
    Active = 4,

    /// <summary>
    /// The orchestrator accepts service-to-service tokens of Test Manager's own client.
    /// </summary>
    S2S = 5,

    /// <summary>
    /// The orchestrator was probed and takes no S2S token; a later run probes again.
    /// </summary>
    NoAuthentication = 6,
}
