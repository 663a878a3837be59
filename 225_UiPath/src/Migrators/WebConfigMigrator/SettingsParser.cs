/*
 * Collects appSettings entries into a string dictionary, applying add and remove children in
 * document order, so later entries win. The base walk finds each appSettings section, ParseSection
 * filters its children and AddToDictionary applies each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Serilog;

namespace UiPath.Migrators.WebConfigMigrator
{
	public class SettingsParser : BaseConfigParser
	{
		private const string KeyName = "key";
		private const string ValueName = "value";

		protected override string Section => "appSettings";

		public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();

		public SettingsParser(ILogger logger) : base(logger)
		{
		}

		protected override void ParseSection(XElement appSettingElement)
		{
			foreach (var settingsNode in appSettingElement.Elements())
			{
				// Only leaf elements with a key attribute are applied; for example <add
				// key="A"><x/></add> is logged and skipped.
				if (settingsNode.Attribute(KeyName) != null && !settingsNode.Elements().Any())
				{
					AddToDictionary(settingsNode);
				}
				else
				{
					Logger.Warning(
						"Found invalid element {element} inside appSetting section",
						settingsNode.ToString());
				}
			}
		}

		private void AddToDictionary(XElement element)
		{
			var success = TryParseAction(element, out var action);

			if (!success)
			{
				return;
			}

			var key = element.Attribute(KeyName);
			var value = element.Attribute(ValueName);

			switch (action)
			{
				case ConfigurationAction.Add:
					string valueString = null;
					if (value == null)
					{
						Logger.Warning(
							"Could not parse the value attribute from [{element}]. Using null as value...",
							element.ToString());
					}
					else
					{
						valueString = value.Value;
					}

					// A repeated key overwrites: add A=1 then add A=2 leaves A mapped to 2. Keys
					// compare case-sensitively, because the dictionary uses the default comparer.
					if (Data.ContainsKey(key.Value))
					{
						Logger.Warning(
							"{keyValue} exists. Replacing existing value [{existingKeyValue}] with {newValue}",
							key.Value,
							Data[key.Value],
							valueString);
						Data[key.Value] = valueString;
					}
					else
					{
						Data.Add(key.Value, valueString);
					}

					break;

				case ConfigurationAction.Remove:
					Data.Remove(key.Value);
					break;

				default:
					// Clear parses as a valid action but lands here, and the exception leaves the
					// whole parse walk.
					throw new NotSupportedException($"Unsupported action: [{action}]");
			}
		}
	}
}
