/*
 * Reads and writes typed Git config values at a given configuration level. It also ensures the
 * global config and builds a commit signature for a given date.
 */
using System;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRepositoryConfig
	{
		T GetConfigValue<T>(IRepository repository, string key, ConfigurationLevel level);

		void SetConfigValue<T>(IRepository repository, string key, T value, ConfigurationLevel level);

		void EnsureGlobalConfig();

		Signature BuildSignature(IRepository repository, DateTimeOffset date);
	}
}
