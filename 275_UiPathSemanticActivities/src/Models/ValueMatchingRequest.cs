/*
 * Describes a request to match a value against options, each with a label, and gives it value
 * equality so equal requests match as dictionary or set keys.
 */
using System;
using System.Linq;

using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationCore;

namespace UiPath.Semantic.Activities.Models
{
	internal class ValueMatchingRequest : IEquatable<ValueMatchingRequest>
	{
		private int? _hashCode;

		public string Value { get; init; }

		public string[] Options { get; init; }

		public string ValueLabel { get; init; }

		public string OptionsLabel { get; init; }

		public bool Equals(ValueMatchingRequest other)
		{
			if (other == null)
			{
				return false;
			}
			// With no == operator defined, this is a reference-identity shortcut.
			if (this == other)
			{
				return true;
			}
			// Options are compared element by element in order, so the same options reordered make
			// a different request.
			return Value == other.Value && Options.SequenceEqual(other.Options) && ValueLabel == other.ValueLabel && OptionsLabel == other.OptionsLabel;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ValueMatchingRequest);
		}

		public override int GetHashCode()
		{
			// The hash is computed on first use and cached, so it reflects the properties as they
			// were at that first call.
			if (!_hashCode.HasValue)
			{
				int hashCode = ((Value != null) ? Value.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ ((Options != null) ? Options.GetStringArrayHashCode() : 0);
				hashCode = (hashCode * 397) ^ ((ValueLabel != null) ? ValueLabel.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ ((OptionsLabel != null) ? OptionsLabel.GetHashCode() : 0);
				_hashCode = hashCode;
			}
			return _hashCode.Value;
		}

		/// <summary>
		/// A null options argument keeps the current Options; any supplied Optional replaces them
		/// with its Value.
		/// </summary>
		public ValueMatchingRequest Clone(Optional<string[]> options = null)
		{
			return new ValueMatchingRequest
			{
				Value = Value,
				Options = ((options is not null) ? options.Value : Options),
				ValueLabel = ValueLabel,
				OptionsLabel = OptionsLabel
			};
		}
	}
}
