using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Robot;

/// <summary>
/// The Windows credentials a robot starts processes with.
/// </summary>
public class UiRobotCredential : Entity<long>
{
    public string UserName { get; set; }

    public string Password { get; set; }

    public string Type { get; set; }

    public long? CredentialStoreId { get; set; }
}
