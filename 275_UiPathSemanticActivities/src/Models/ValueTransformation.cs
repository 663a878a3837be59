/*
 * Holds a key, a command and an optional value for one transformation; the parameterless
 * constructor leaves all three null.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class ValueTransformation
	{
		public ValueTransformation()
		{
		}

		public ValueTransformation(string key, string command, string value = null)
		{
			Key = key;
			Command = command;
			Value = value;
		}

		public string Key { get; set; }

		public string Value { get; set; }

		public string Command { get; set; }
	}
}
