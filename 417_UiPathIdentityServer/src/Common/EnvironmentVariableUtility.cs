using System;

namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// Reads the process's environment variables; Current is the instance the code reads through.
    /// </summary>
    public class EnvironmentVariableUtility
    {
        public static EnvironmentVariableUtility Current { get; set; } = new EnvironmentVariableUtility();

        public virtual string GetEnvironmentVariable(string name) => Environment.GetEnvironmentVariable(name);
    }
}
