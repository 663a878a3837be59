/*
 * Telemetry labels matching the user/password, token and application credential flag groups.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;

public enum AuthenticationMethod
{
    Basic,
    TokenBased,
    ExternalApp
}
