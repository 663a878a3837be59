/*
 * Bundles a robot credential, its credential store and a resource name for any store error.
 */
using UiPath.Orchestrator.Core.Model.CredentialStore;

namespace UiPath.Orchestrator.Core.Model.Robot;

public class RobotCredentialResult
{
    public UiRobotCredential RobotCredential { get; set; }
    public UiCredentialStore CredentialStore { get; set; }
    public string CredentialStoreErrorMessageResource { get; set; }
}
