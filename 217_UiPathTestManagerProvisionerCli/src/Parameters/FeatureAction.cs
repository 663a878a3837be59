/*
 * Three actions numbered from 1, so the enum's default value of zero matches none of them.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Parameters
{
    public enum FeatureAction
    {
        Enable = 1,
        Disable = 2,
        TryEnableWithFallback = 3
    }
}
