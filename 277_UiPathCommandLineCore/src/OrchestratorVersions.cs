/*
 * Named version thresholds, parsed anew on each property read.
 */
using System;

namespace UiPath.CommandLine.Core
{
	public static class OrchestratorVersions
	{
		public static Version OrchestratorV20_4 => Version.Parse("10.0");

        public static Version OrchestratorV21_4 => Version.Parse("12.0");
	}
}
