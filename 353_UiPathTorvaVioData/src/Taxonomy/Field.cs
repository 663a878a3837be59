/*
 * Immutable taxonomy field that can form a tree, because Components holds child fields of the same
 * class. Only the id and the name are checked. Metadata and RuleSet are optional: the contract
 * mapper turns missing metadata into an empty array and a missing rule set into null. Both mappers
 * walk Components recursively, so a field and its whole subtree are converted together.
 */
using System;
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    /// <summary>
    /// Transfer type for taxonomy fields and columns.
    /// Should not be included in the Contracts package.
    /// </summary>
    internal class Field
    {
        public readonly string FieldId;

        public readonly string FieldName;

        public readonly bool IsMultiValue;

        public readonly FieldType Type;

        public readonly string DeriveFieldsFormat;

        /// <summary>
        /// These child fields are reached by DocumentTaxonomy.EnumerateFields. Each mapper converts
        /// them before it builds the parent field.
        /// </summary>
        public readonly ImmutableArray<Field> Components;

        public readonly ImmutableArray<string> SetValues;

        /// <summary>
        /// TaxonomyModelMapper handles a default array and an empty array the same way, writing an
        /// empty contract array for either.
        /// </summary>
        public readonly ImmutableArray<MetadataEntry> Metadata;

        /// <summary>
        /// May be null when the source field has no rule set. Both mappers keep the null unchanged.
        /// </summary>
        public readonly RuleSet RuleSet;

        public readonly string DefaultValue;

        public Field(
            string fieldId,
            string fieldName,
            bool isMultiValue,
            FieldType type,
            string deriveFieldsFormat,
            ImmutableArray<Field> components,
            ImmutableArray<string> setValues,
            ImmutableArray<MetadataEntry> metadata,
            RuleSet ruleSet,
            string defaultValue)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            Check.NotEmpty(fieldName, nameof(fieldName));

            FieldId = fieldId;
            FieldName = fieldName;
            IsMultiValue = isMultiValue;
            Type = type;
            DeriveFieldsFormat = deriveFieldsFormat;
            Components = components;
            SetValues = setValues;
            Metadata = metadata;
            RuleSet = ruleSet;
            DefaultValue = defaultValue;
        }
    }
}
