/*
 * Holds the validation-action designers and a display wrapper for enum members. LocalizedEnum
 * pairs a shown name with its enum value. LocalizedEnum<T> builds these pairs from the enum's
 * members, using each member's Description attribute as the name when one is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.IntelligentOCR.Activities.Actions;

namespace UiPath.IntelligentOCR.Activities.Design.Actions
{
	public partial class CreateDocumentValidationActionDesigner
	{
		public CreateDocumentValidationActionDesigner()
		{
			InitializeComponent();
		}
	}
	
	/// <summary>
	/// Two instances are equal only when both the value and the display name match.
	/// </summary>
	public class LocalizedEnum : IEquatable<LocalizedEnum>
	{
		public string Name { get; }

		public Enum Value { get; }

		/// <summary>
		/// Rejects blank names as well as null ones, so every instance has a usable label and a
		/// value.
		/// </summary>
		protected internal LocalizedEnum(string name, Enum value)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException(nameof(name));
			}
			Name = name;
			Value = value ?? throw new ArgumentNullException(nameof(value));
		}

		public virtual bool Equals(LocalizedEnum other)
		{
			if (other == null) return false;
			// The static object Equals compares boxed enums, so members of two different enum
			// types with the same number are not equal.
			return Equals(other.Value, Value) && other.Name == Name;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is LocalizedEnum localizedEnum)) return false;
			return Equals(localizedEnum);
		}

		/// <summary>
		/// Hashes on Value alone; instances that differ only by Name share a hash but still fail
		/// Equals.
		/// </summary>
		public override int GetHashCode() => Value.GetHashCode();
	}

	public class LocalizedEnum<T> : LocalizedEnum where T : struct
	{
		protected LocalizedEnum(string name, Enum value) : base(name, value) { }

		public static List<LocalizedEnum> GetLocalizedValues()
		{
			return GetLocalizedValues(Enum.GetValues(typeof(T)).OfType<T>());
		}

		public static List<LocalizedEnum> GetLocalizedValues(IEnumerable<T> values)
		{
			return values.Select(GetLocalizedValue).ToList();
		}

		public static LocalizedEnum GetLocalizedValue(T value)
		{
			var type = typeof(T);
			var name = type.GetEnumName(value);
			// A member marked [Description("Quick")] is shown as "Quick"; a member without the
			// attribute is shown by its own name.
			var descriptionAttribute = type.GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
			// Builds the base LocalizedEnum, not LocalizedEnum<T>, because the generic constructor
			// is protected.
			return new LocalizedEnum(descriptionAttribute?.Description ?? name, value as Enum);
		}
	}
	
	public partial class WaitForDocumentValidationActionAndResumeDesigner
	{
		public WaitForDocumentValidationActionAndResumeDesigner()
		{
			InitializeComponent();
		}
	}
}
