/*
 * Walks an XML tree for elements whose local name matches the subclass's Section, ignoring case,
 * and hands each match to ParseSection. Subclasses supply the section name and the per-section
 * logic, and TryParseAction maps a child element's name to a ConfigurationAction.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Serilog;

namespace UiPath.Migrators.WebConfigMigrator
{
	public abstract class BaseConfigParser
	{
		protected abstract string Section { get; }

		protected ILogger Logger { get; }

		protected BaseConfigParser(ILogger logger)
		{
			Logger = logger;
		}

		/// <summary>
		/// Branches with no matching element are skipped. Recursion stops at a match, so a matching
		/// section nested inside another is left to the outer ParseSection.
		/// </summary>
		public virtual void ParseDescendantsAndSelf(XElement element)
		{
			if (!CanParseSection(element))
			{
				return;
			}

			if (IsSearchedSection(element))
			{
				ParseSection(element);
				return;
			}

			foreach (var child in element.Elements())
			{
				ParseDescendantsAndSelf(child);
			}
		}

		protected abstract void ParseSection(XElement element);

		private bool CanParseSection(XElement element) => element.DescendantsAndSelf().Any(e =>
			e.Name.LocalName.Equals(Section, StringComparison.InvariantCultureIgnoreCase));

		private bool IsSearchedSection(XElement element) => element.Name.LocalName.Equals(
			Section,
			StringComparison.InvariantCultureIgnoreCase);

		protected bool TryParseAction(XElement element, out ConfigurationAction action)
		{
			var success = Enum.TryParse(element?.Name.LocalName, true, out action);

			if (!success)
			{
				Logger.Information("Element [{element}] has an unsupported action.", element?.ToString());
			}

			return success;
		}
	}
}
