/*
 * Plain init-only record of one transformation's key, value, command and error.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class TransformationTelemetryEntry
	{
		public string Key { get; init; }

		public string Value { get; init; }

		public string Command { get; init; }

		public string Error { get; init; }
	}
}
