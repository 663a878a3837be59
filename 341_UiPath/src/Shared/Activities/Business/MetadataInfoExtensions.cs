/*
 * Looks up MetadataInfoAttribute values on a designer ModelProperty; both public methods funnel
 * through one private scan that matches a fixed key.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Activities.Business
{
	internal static class MetadataInfoExtensions
	{
		public static IEnumerable<string> GetDependsOnPropertyName(this ModelProperty property, string type = null)
			=> property.GetInfoFromAttribute("DependsOn", type);

		public static string GetRealType(this ModelProperty property)
			=> property.GetInfoFromAttribute("RealType").FirstOrDefault();

		private static IEnumerable<string> GetInfoFromAttribute(this ModelProperty property, string key, string type = null)
		{
			var attributes = property?.Attributes;
			if (attributes is null)
				return Enumerable.Empty<string>();

			var result = new List<string>();

			foreach (var attribute in attributes)
			{
				if (!(attribute is MetadataInfoAttribute a) || a.Key != key)
					continue;

				var info = a.Value;

				// A null type keeps every key match; otherwise only attributes whose Type equals
				// it.
				if (type is null)
					result.Add(info);
				else if (type == a.Type)
					result.Add(info);
			}

			return result;
		}
	}
}
