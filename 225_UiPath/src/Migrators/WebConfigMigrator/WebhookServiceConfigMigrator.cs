/*
 * Moves webhook settings from a parsed Web.config into the WebhookServiceConfig section of a JSON
 * settings file. MigrateAsync first fills the SettingsParser's dictionary from the XML document.
 * It then reads the JSON file, copies four known keys with type conversion and writes the whole
 * object back indented. Keys that are absent or blank in the XML leave existing JSON values
 * untouched. A read or conversion failure is thrown before the write, so in that case the file
 * keeps its old content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using UiPath.WebhookService.Migration;

namespace UiPath.Migrators.WebConfigMigrator
{
	public class WebhookServiceConfigMigrator
	{
		private readonly ILogger _logger;
		private readonly SettingsParser _appSettingsParser;
		private readonly System.Xml.Linq.XDocument _webConfigDocument;
		private readonly string _appSettingsFile;
		private const string WebhookServiceConfig = "WebhookServiceConfig";
		
		/// <summary>
		/// Exposes the parser's dictionary, which is empty until MigrateAsync has parsed the
		/// document.
		/// </summary>
		public IDictionary<string, string> AppSettingsData => _appSettingsParser?.Data;

		public WebhookServiceConfigMigrator(
			ILogger logger,
			System.Xml.Linq.XDocument webConfigDocument,
			string appSettingsFile)
		{
			_webConfigDocument = webConfigDocument;
			_logger = logger;
			_appSettingsParser = new SettingsParser(logger);
			_appSettingsFile = appSettingsFile;
		}

		public async Task MigrateAsync()
		{
			// This call must run first, because the copy steps read only from the dictionary it
			// fills. Parse errors are logged inside it, and the update still runs with whatever
			// was collected.
			ParseFile();
			await UpdateWebhookConfigAsync();
		}

		private async Task UpdateWebhookConfigAsync()
		{
			_logger.Information("Starting to migrate webhook configuration.");

			try
			{
				var appSettingsJson = await ReadAppSettingsJson();
				var whSection = AddSectionIfMissing(appSettingsJson, WebhookServiceConfig);

				CopyIntAsTimeSpanValue(WebhookServiceConfigConstants.RequestTimeout, _appSettingsParser, whSection);
				CopyIntArrayAsTimeSpanValue(WebhookServiceConfigConstants.RetryAfter, _appSettingsParser, whSection);
				CopyIntValue(WebhookServiceConfigConstants.MaxPayloadSize, _appSettingsParser, whSection);
				CopyIntValue(WebhookServiceConfigConstants.MaxParallelRequests, _appSettingsParser, whSection);

				await WriteAppSettingsJsonAsync(appSettingsJson);
				_logger.Information("Webhook configuration migrated in {appSettings}", _appSettingsFile);
			}
			catch (Exception e)
			{
				// Errors are logged and rethrown so the caller can tell failure from success.
				_logger.Error(e, "Webhook configuration migration failed");
				throw;
			}
		}

		private async Task<JObject> ReadAppSettingsJson() =>
			JObject.Parse(await System.IO.File.ReadAllTextAsync(_appSettingsFile));

		private async Task WriteAppSettingsJsonAsync(JObject jsonObj)
		{
			string output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
			await System.IO.File.WriteAllTextAsync(_appSettingsFile, output);
		}

		private void ParseFile()
		{
			try
			{
				_appSettingsParser.ParseDescendantsAndSelf(_webConfigDocument.Root);
			}
			catch (Exception e)
			{
				_logger.Error(
					e,
					"And error occurred while parsing web config section. The webhook configuration will not be migrated");
			}
		}

		/// <summary>
		/// Returns the existing token when one is present, else adds an empty object, so repeated
		/// runs reuse and update the same section.
		/// </summary>
		private static JToken AddSectionIfMissing(JObject jsonObj, string section)
		{
			if (jsonObj[section] == null)
			{
				jsonObj.Add(new JProperty(section, new JObject()));
			}

			return jsonObj[section];
		}

		private static void CopyIntValue(
			(string Target, string Source) keys,
			SettingsParser source,
			JToken section)
		{
			if (source.Data.TryGetValue(keys.Source, out var val)
			    && !string.IsNullOrWhiteSpace(val))
			{
				section[keys.Target] = int.Parse(val);
			}
		}

		private static void CopyIntArrayAsTimeSpanValue(
			(string Target, string Source) keys,
			SettingsParser source,
			JToken section)
		{
			if (source.Data.TryGetValue(keys.Source, out var val)
			    && !string.IsNullOrWhiteSpace(val))
			{
				// For example "10,60" becomes ["00:00:10", "00:01:00"]. A non-numeric item throws
				// FormatException.
				var values = val.Split(',')
					.Select(x => int.Parse(x))
					.Select(x => TimeSpan.FromSeconds(x))
					.Select(x => x.ToString())
					.ToArray();

				section[keys.Target] = JArray.FromObject(values);
			}
		}

		private static void CopyIntAsTimeSpanValue(
			(string Target, string Source) keys,
			SettingsParser source,
			JToken section)
		{
			if (source.Data.TryGetValue(keys.Source, out var val)
			    && !string.IsNullOrWhiteSpace(val))
			{
				// For example "30" is stored as a 30-second TimeSpan value, which is written out
				// as "00:00:30".
				section[keys.Target] = TimeSpan.FromSeconds(int.Parse(val));
			}
		}
	}
}
