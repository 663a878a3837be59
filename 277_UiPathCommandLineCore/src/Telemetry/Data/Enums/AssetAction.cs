/*
 * Asset operations recorded in telemetry: deploying or deleting assets.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;
public enum AssetAction
{
    Deploy,
    Delete
}
