/*
 * Computes two logon timeouts once, from environment variables holding whole seconds, and defaults
 * to 60 and 180 seconds when a variable is empty or can't be parsed.
 */
using UiPath.Shared;

namespace UiPath.Robot.Core;

public static class SessionTimeout
{
    private static TimeSpan GetTimeout(string sessionTimeout, TimeSpan defaultValue)
    {
        try
        {
            if(!sessionTimeout.IsNullOrEmpty())
            {
                // A value such as "90" gives 90 seconds, while negative, fractional or non-numeric
                // text makes uint.Parse throw, so the catch below falls back to the default.
                return TimeSpan.FromSeconds(uint.Parse(sessionTimeout));
            }
        }
        catch(Exception e)
        {
            e.Trace();
        }
        return defaultValue;
    }
    public static TimeSpan LogonTimeout { get; } = GetTimeout(LocalEnvironment.Instance.GetEnvironmentVariable(FeatureFlags.Constants.UiPathSessionTimeout), TimeSpan.FromSeconds(60));
    public static TimeSpan PiPLogonTimeout { get; } = GetTimeout(LocalEnvironment.Instance.GetEnvironmentVariable(FeatureFlags.Constants.UiPathPipSessionTimeout), TimeSpan.FromSeconds(180));
}
