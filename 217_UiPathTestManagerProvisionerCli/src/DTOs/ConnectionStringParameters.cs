/*
 * Holds one optional flag; the object counts as empty only while that flag is unset.
 */
namespace UiPath.TestManager.Provisioner.Cli.DTOs;

public class ConnectionStringParameters
{
    public bool? TrustServerCertificate { get; set; }
    public bool IsEmptyOrDefault() => !TrustServerCertificate.HasValue;
}
