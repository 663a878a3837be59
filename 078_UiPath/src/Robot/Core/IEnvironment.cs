/*
 * Abstracts environment-variable lookup so FeatureFlags can be given a substitute reader;
 * EnvironmentImpl reads the current process environment.
 */
using System;

namespace UiPath.Robot.Core;

public interface IEnvironment
{
    string GetEnvironmentVariable(string name);
}

public sealed class EnvironmentImpl : IEnvironment
{
    public string GetEnvironmentVariable(string name) => Environment.GetEnvironmentVariable(name);
}
