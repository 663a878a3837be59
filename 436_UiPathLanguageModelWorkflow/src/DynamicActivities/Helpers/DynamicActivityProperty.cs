/*
 * Describes one property of a dynamic activity: its id, value type, argument wrapper type,
 * direction ("input" or "output") and optional metadata. One constructor derives everything from
 * an existing argument type. The other reads a DynamicActivityField and fills in the metadata as
 * well. Each metadata value is read through a pair of methods: a gate that checks a platform
 * feature flag and returns a default when it is off, and a NoInlining method that reads the field.
 * Properties that a constructor does not set keep their defaults, such as an empty string, false
 * or null.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UiPath.Platform;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.DynamicActivities.Helpers
{
    public class DynamicActivityProperty
    {
        public DynamicActivityProperty(string id, Type argumentType)
        {
            Id = id;
            ArgumentType = argumentType;
            // The argument type must be generic. InArgument<int> gives PropertyType int and
            // direction input, and any other generic definition, e.g. OutArgument<int>, gives
            // output.
            PropertyType = argumentType.GetGenericArguments()[0];
            Direction = argumentType.GetGenericTypeDefinition() ==
                typeof(InArgument<>) ? FieldDirectionInput : FieldDirectionOutput;
        }

        public DynamicActivityProperty(DynamicActivityField field, Type clrType)
        {
            Id = field.Id;
            // Only PropertyType is unwrapped from Nullable; ArgumentType uses clrType as given, so
            // int? yields PropertyType int and ArgumentType InArgument<int?>.
            PropertyType = Nullable.GetUnderlyingType(clrType) ?? clrType;           
            // Only the Argument field type maps to an InArgument and input; every other field type
            // becomes an OutArgument and output.
            ArgumentType = field.FieldType == DynamicActivityFieldType.Argument ?
                typeof(InArgument<>).MakeGenericType(clrType) : typeof(OutArgument<>).MakeGenericType(clrType);
            IsRequired = field.Required;
            VisibleByDefault = field.VisibleByDefault;
            Description = GetDAPFieldDescription(field);
            Enums = GetDAPFieldEnums(field);
            FieldLocation = GetDAPFieldLocation(field);
            Direction = field.FieldType == DynamicActivityFieldType.Argument ?
                FieldDirectionInput : FieldDirectionOutput;
            RawName = GetDAPFieldRawName(field);
            SampleValue = GetDAPFieldSampleValue(field);
        }

        private const string FieldDirectionInput = "input";
        private const string FieldDirectionOutput = "output";

        /// <summary>
        /// These initializers are the values left when the first constructor is used or a feature
        /// flag is off; Enums has no initializer and stays null in those cases.
        /// </summary>
        public string Description { get; } = string.Empty;
        public string FieldLocation { get; } = string.Empty;
        public string RawName { get; } = string.Empty;
        public object SampleValue { get; } = string.Empty;
        public string Id { get; }
        public Type PropertyType { get; }
        public Type ArgumentType { get; }
        public bool IsRequired { get; }
        public bool VisibleByDefault { get; }
        public string Direction { get; }
        public List<DynamicActivityPropertyEnum> Enums { get; }

        private static string GetDAPFieldDescription(DynamicActivityField dynamicActivityField)
        {
            if (!PlatformInformation.HasFeature("DynamicActivitiesServiceV3"))
            {
                return string.Empty;
            }

            return GetDAPFieldDescriptionUnsafe(dynamicActivityField);
        }

        /// <summary>
        /// NoInlining keeps this field access in its own JIT-compiled method, so it is bound only
        /// when the feature gate above passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDAPFieldDescriptionUnsafe(DynamicActivityField dynamicActivityField)
        {
            return dynamicActivityField.Description;
        }

        private static List<DynamicActivityPropertyEnum>? GetDAPFieldEnums(DynamicActivityField dynamicActivityField)
        {
            if (!PlatformInformation.HasFeature("DynamicActivitiesServiceV4"))
            {
                return null;
            }

            return GetDAPFieldEnumsUnsafe(dynamicActivityField);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<DynamicActivityPropertyEnum>? GetDAPFieldEnumsUnsafe(
            DynamicActivityField dynamicActivityField)
        {
            // A null or empty enum list yields null rather than an empty list, so consumers test
            // Enums for null.
            if (dynamicActivityField.Enums is null || dynamicActivityField.Enums.Count <= 0)
            {
                return null;
            }

            var enums = new List<DynamicActivityPropertyEnum>();

            foreach (var fieldEnum in dynamicActivityField.Enums)
            {
                // Entries whose value converts to a null string are skipped.
                var value = fieldEnum.Value.ToString();
                if (value is not null)
                    enums.Add(new DynamicActivityPropertyEnum(value, fieldEnum.Name));
            }

            // If every entry was skipped, null is returned, the same as for no enums.
            if (enums.Count <= 0)
            {
                return null;
            }

            return enums;
        }

        private static string GetDAPFieldLocation(DynamicActivityField dynamicActivityField)
        {
            if (!PlatformInformation.HasFeature("DynamicActivitiesServiceV4"))
            {
                return string.Empty;
            }

            return GetDAPFieldLocationUnsafe(dynamicActivityField);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDAPFieldLocationUnsafe(
            DynamicActivityField dynamicActivityField)
        {
            // The location is stored as the string form of the field's value.
            return dynamicActivityField.FieldLocation.ToString();
        }

        private static string GetDAPFieldRawName(DynamicActivityField dynamicActivityField)
        {
            if (!PlatformInformation.HasFeature("DynamicActivitiesServiceV5"))
            {
                return string.Empty;
            }

            return GetDAPFieldRawNameUnsafe(dynamicActivityField);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string? GetDAPFieldRawNameUnsafe(
            DynamicActivityField dynamicActivityField)
        {
            return dynamicActivityField.RawName.ToString();
        }

        private static object GetDAPFieldSampleValue(DynamicActivityField dynamicActivityField)
        {
            if (!PlatformInformation.HasFeature("DynamicActivitiesServiceV6"))
            {
                // With the feature off, SampleValue is an empty string; otherwise it is the
                // field's object as given, so its runtime type varies.
                return string.Empty;
            }

            return GetDAPFieldSampleValueUnsafe(dynamicActivityField);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object GetDAPFieldSampleValueUnsafe(
            DynamicActivityField dynamicActivityField)
        {
            return dynamicActivityField.SampleValue;
        }
    }

    public class DynamicActivityPropertyEnum
    {
        /// <summary>
        /// Const holds the enum value as a string, and Description holds the enum entry's name.
        /// </summary>
        public DynamicActivityPropertyEnum(string @const, string description)
        {
            Const = @const;
            Description = description;
        }

        public string Const { get; set; }
        public string Description { get; set; }
    }
}
