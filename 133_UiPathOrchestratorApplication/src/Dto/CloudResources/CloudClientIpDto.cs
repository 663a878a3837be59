/*
 * Carries one client IP address, held as a string.
 */
namespace UiPath.Orchestrator.Application.Dto.CloudResources;

public class CloudClientIpDto
{
    public string ClientIp { get; set; }
}
