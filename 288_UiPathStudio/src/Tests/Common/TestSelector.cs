/*
 * Sets a test attribute's Skip message when the environment lacks a required variable value, a
 * variable set to "1", or an interactive session.
 */
using System;
using TestSettings;
using Xunit;
namespace UiPath.Studio.Tests.Common;

public static class TestSelector
{
	public static void SkipIfVariableNotSet(FactAttribute attribute, string variableName, TestEnvironment.TestRun.Values variableValue)
	{
		// An unset variable gives null and always skips, and a value such as "local" matches
		// Local. Any existing Skip is overwritten.
		if (Environment.GetEnvironmentVariable(variableName)?.ToLowerInvariant() != variableValue.ToString().ToLowerInvariant())
		{
			attribute.Skip = $"Requires {variableName} environment variable with value {variableValue}";
		}
	}

	public static void SkipIfVariableNotSet(FactAttribute attribute, string requiredEnvVar)
	{
		// Keeps an earlier skip reason. Only "1" enables the test, so "true" still skips.
		if (!string.IsNullOrEmpty(attribute.Skip))
			return;
		if (Environment.GetEnvironmentVariable(requiredEnvVar) != "1")
			attribute.Skip = "Set Variable " + requiredEnvVar;
	}
	public static void SkipIfNotUserInteractive(FactAttribute attribute)
	{
		if (!Environment.UserInteractive)
		{
			attribute.Skip = "Requires GUI environment";
		}
	}
}
