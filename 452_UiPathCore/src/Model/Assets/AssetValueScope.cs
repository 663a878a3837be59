/*
 * Tells whether an asset value is shared globally or set per robot.
 */
namespace UiPath.Core.Model.Assets
{
    public enum AssetValueScope
    {
        Global,
        PerRobot
    }
}
