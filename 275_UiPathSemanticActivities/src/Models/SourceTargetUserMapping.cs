/*
 * Holds a source, target and new target string for JSON under camel-case names, lower-casing each
 * with the invariant culture as it is set, with null kept as null; since record equality compares
 * these fields, mappings that differ only in case are equal.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models
{
	internal record SourceTargetUserMapping
	{
		private string _source;

		private string _target;

		private string _newTarget;

		[JsonProperty("source")]
		public string Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value?.ToLowerInvariant();
			}
		}

		[JsonProperty("target")]
		public string Target
		{
			get
			{
				return _target;
			}
			set
			{
				_target = value?.ToLowerInvariant();
			}
		}

		[JsonProperty("newTarget")]
		public string NewTarget
		{
			get
			{
				return _newTarget;
			}
			set
			{
				_newTarget = value?.ToLowerInvariant();
			}
		}
	}
}
