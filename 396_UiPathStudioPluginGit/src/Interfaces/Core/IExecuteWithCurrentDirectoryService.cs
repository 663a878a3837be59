/*
 * Runs a function against a given working directory and returns its result.
 */
using System;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IExecuteWithCurrentDirectoryService
	{
		T Execute<T>(string workingDirectory, Func<T> func);
	}
}
