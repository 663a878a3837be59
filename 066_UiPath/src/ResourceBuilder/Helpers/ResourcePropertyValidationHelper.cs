/*
 * Checks one resource property value against its metadata and returns coded validation failures
 * instead of throwing for bad input. ValidatePropertyAgainstMetadata first handles a missing
 * value, then resolves the metadata type and, for choices, a choice type, then converts the raw
 * value. A failure in any of these early stages returns at once with a single failure. After
 * conversion, the enum, choice, regex, range and multiselect checks all run and add to one list,
 * so a property can collect several failures. ValidChoice and ValidateNumericValue are helpers for
 * the choice and range checks, and ValidateNumericValue adds to the caller's list.
 */
using System.Linq;

using System.Text.RegularExpressions;

using FluentValidation.Results;
using static UiPath.Solutions.Core.Validation;
using static UiPath.Solutions.Core.Abstractions.Placeholders;
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Extensions;

using UiPath.ResourceBuilder.Localization;

using System;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Provides validation methods for resource properties against metadata rules.
/// </summary>
public static class ResourcePropertyValidationHelper
{
    /// <summary>
    /// Multiselect values arrive as one string split on this comma, and each item is trimmed before
    /// it is looked up in the symbols.
    /// </summary>
    private static readonly char ListSeparator = ',';

    /// <summary>
    /// Validates a resource property against its metadata, checking type, constraints, and required status.
    /// </summary>
    /// <param name="property">The resource property to validate.</param>
    /// <param name="metadata">The metadata containing validation rules.</param>
    /// <param name="options">The validation options.</param>
    /// <returns>A list of validation failures, empty if validation passes.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the property type is unsupported.</exception>
    public static List<ValidationFailure> ValidatePropertyAgainstMetadata(ResourceProperty property, ResourcePropertyMetadata metadata, ResourceValidationOptions options)
    {
        List<ValidationFailure> failures = [];

        // A missing value is never type-checked. It fails with 2005 only when the options enforce
        // required properties and the metadata marks it required; otherwise the list comes back
        // empty.
        if (!property.HasValue)
        {
            if (options.ShouldEnforceRequired && metadata.Required)
            {
                failures.Add(Failure(property.Property, "2005",
                    LocalizableMessage.Create(nameof(Resource.Resources_PropertyIsRequired), property.Property).ToString()));
            }

            return failures;
        }

        var propertyType = metadata.Type.ToResourceType();

        ChoiceType? choiceType = null;

        // A choices property needs a parsed ChoiceType before conversion, because TryGetValue
        // converts using it.
        if (propertyType == ResourceType.ChoicesType && !metadata.ChoiceType.TryGetChoiceType(out choiceType))
        {
            failures.Add(Failure(property.Property, "2006",
                LocalizableMessage.Create(nameof(Resource.Resources_MissingOrInvalidChoiceType), nameof(ChoiceType)).ToString()));

            return failures;
        }

        if (!property.TryGetValue(propertyType, out var propertyValue, choiceType: choiceType))
        {
            failures.Add(Failure(property.Property, "2007",
                LocalizableMessage.Create(nameof(Resource.Resources_InvalidPropertyType), metadata.Type).ToString()));

            return failures;
        }

        // A successful conversion that still yields null throws rather than adding a failure, so
        // the casts below can rely on a non-null value.
        propertyValue = propertyValue ?? throw new InvalidOperationException("Property value is null");

        if (propertyType == ResourceType.EnumType)
        {
            var value = (string)propertyValue;
            // When Symbols is null the comparison yields null, not false, so any string is
            // accepted; only a non-null symbol list that lacks the value fails.
            if (metadata.Symbols?.Contains(value) == false)
            {
                failures.Add(Failure(property.Property, "2008",
                    LocalizableMessage.Create(nameof(Resource.Resources_InvalidEnumValue), string.Join(", ", metadata.Symbols)).ToString()));
            }
        }

        // The null-forgiving choiceType is sound here because the early return above leaves only
        // parsed choice types on this path.
        if (propertyType == ResourceType.ChoicesType &&
            !ValidChoice(propertyValue, choiceType!.Value, metadata.Choices))
        {
            failures.Add(Failure(property.Property, "2009",
                LocalizableMessage.Create(nameof(Resource.Resources_InvalidChoiceValue), string.Join(", ", metadata.Choices.EmptyIfNull().Select(x => x.Name))).ToString()));
        }

        if (metadata.RegularExpression is not null)
        {
            // The pattern runs against ToString of the converted value and only for string or
            // numeric properties; other types skip it even when a pattern is set.
            if (property.IsString() || property.HasNumericType())
            {
                if (!Regex.IsMatch(propertyValue.ToString()!, metadata.RegularExpression, RegexOptions.None))
                {
                    failures.Add(Failure(property.Property, "2010",
                        Resource.Resources_InvalidValueRegexMismatch));
                }
            }
        }

        // The range check runs only when at least one bound is set.
        if ((metadata.Minimum is not null || metadata.Maximum is not null) && property.HasNumericType())
        {
            ValidateNumericValue(property, metadata, propertyType, propertyValue, failures);
        }

        if (propertyType == ResourceType.MultiselectType)
        {
            // For example, "a, b" splits into "a" and " b", and the second item is trimmed to "b"
            // during lookup.
            var values = ((string)propertyValue).Split(ListSeparator);

            if (metadata.Symbols is not null)
            {
                var invalidValues = values
                    .Where(value => !metadata.Symbols.Contains(value.Trim()))
                    .ToList();

                if (invalidValues.Count > 0)
                {
                    failures.Add(Failure(property.Property, "2011",
                        LocalizableMessage.Create(nameof(Resource.Resources_InvalidMultiselectValue), string.Join(", ", invalidValues), string.Join(", ", metadata.Symbols)).ToString()));
                }
            }
        }

        return failures;
    }

    /// <summary>
    /// Checks if a property value matches one of the allowed choices for a choice type.
    /// </summary>
    private static bool ValidChoice(object propertyValue, ChoiceType choiceType, HashSet<Choice> choices)
    {
        // Each choice is cast to the choice type and compared with the converted value by default
        // equality, so a match needs both the same runtime type and the same value.
        return choices.Select(c => c.CastValueToChoiceType(choiceType))
            .Contains(propertyValue);
    }

    /// <summary>
    /// Validates that a numeric property value falls within the specified minimum and maximum range.
    /// </summary>
    private static void ValidateNumericValue(ResourceProperty property, ResourcePropertyMetadata metadata, ResourceType propertyType, object propertyValue, List<ValidationFailure> failures)
    {
        // A missing bound becomes an infinite limit, so the range is open on that side. The bounds
        // are held as doubles for int, long, double and float values.
        double minimumValue = metadata.Minimum ?? double.NegativeInfinity;
        double maximumValue = metadata.Maximum ?? double.PositiveInfinity;

        bool IsValid()
        {
            // Each case unboxes to its declared type. For example, with bounds 1 and 10, an int 11
            // fails with 2012.
            return propertyType switch
            {
                ResourceType.IntType => ((int?)propertyValue) >= minimumValue && ((int?)propertyValue) <= maximumValue,
                ResourceType.LongType => ((long?)propertyValue) >= minimumValue && ((long?)propertyValue) <= maximumValue,
                ResourceType.DoubleType => ((double?)propertyValue) >= minimumValue && ((double?)propertyValue) <= maximumValue,
                ResourceType.FloatType => ((float?)propertyValue) >= minimumValue && ((float?)propertyValue) <= maximumValue,
                _ => throw new InvalidOperationException($"Unsupported property type {propertyType}"),
            };
        }

        if (!IsValid())
        {
            // The message receives the raw nullable bounds, so an unset side is passed as null
            // rather than as an infinity.
            failures.Add(Failure(property.Property, "2012",
                LocalizableMessage.Create(nameof(Resource.Resources_OutOfRangeValue), metadata.Minimum, metadata.Maximum).ToString()));
        }
    }
}
