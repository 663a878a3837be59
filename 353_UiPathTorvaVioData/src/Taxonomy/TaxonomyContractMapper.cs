/*
 * Converts contract taxonomy objects into the internal immutable types. Map converts types, groups
 * and languages, keeping their order. MapDocumentType converts the type field and then the fields.
 * MapField calls itself for Components, so the whole field tree is copied before its root is
 * built. Because the internal constructors check their input, an empty id or name anywhere in the
 * contract throws during mapping rather than later.
 */
using System.Collections.Immutable;
using System.Linq;
using rulesContracts = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal static class TaxonomyContractMapper
    {
        /// <summary>
        /// Each collection is projected with Select, so the internal arrays keep the same order and
        /// length as the contract arrays.
        /// </summary>
        public static DocumentTaxonomy Map(rulesContracts.DocumentTaxonomy taxonomy)
        {
            var types = taxonomy.DocumentTypes.Select(MapDocumentType).ToImmutableArray();
            var groups = taxonomy.Groups.Select(MapGroup).ToImmutableArray();
            var languages = taxonomy.SupportedLanguages.Select(MapLanguage).ToImmutableArray();
            return new DocumentTaxonomy(types, groups, languages);
        }

        public static DocumentType MapDocumentType(rulesContracts.DocumentType documentType)
        {
            // The TypeField constructor requires a non-empty id and name, so a contract type with
            // a blank type field fails here.
            var typeField = MapTypeField(documentType.TypeField);
            var fields = documentType.Fields.Select(MapField).ToImmutableArray();
            return new DocumentType(
                documentType.DocumentTypeId,
                documentType.Group,
                documentType.Category,
                documentType.Name,
                documentType.OptionalUniqueIdentifier,
                typeField,
                fields);
        }

        private static LanguageInfo MapLanguage(rulesContracts.LanguageInfo info)
        {
            return new LanguageInfo(info.Name, info.Code);
        }

        private static DocumentGroup MapGroup(rulesContracts.DocumentGroup group)
        {
            // Categories are copied into an immutable array as they are. No duplicates are removed
            // and no case is normalized.
            return new DocumentGroup(group.Name, group.Categories.ToImmutableArray());
        }

        private static TypeField MapTypeField(rulesContracts.TypeField typeField)
        {
            return new TypeField(typeField.FieldId, typeField.FieldName);
        }

        private static Rule MapRule(rulesContracts.Rule rule)
        {
            return new Rule(
                                                    rule.Name,
                                                    rule.Type,
                                                    rule.LogicalOperator,
                                                    rule.ComparisonOperator,
                                                    rule.Expression,
                                                    rule.SetValues.ToImmutableArray());
        }

        private static RuleSet MapRuleSet(rulesContracts.RuleSet ruleSet)
        {
            return new RuleSet(
                                                    ruleSet.Criticality,
                                                    ruleSet.Rules.Select(MapRule).ToImmutableArray());
        }

        private static Field MapField(rulesContracts.Field field)
        {
            // Children are mapped first, recursively. For example, a field with two columns, each
            // having no components, builds both column Fields before it builds the parent.
            var components = field.Components.Select(MapField).ToImmutableArray();
            // Only Metadata and RuleSet are checked for null: missing metadata becomes
            // ImmutableArray.Empty and a missing rule set stays null. Components and SetValues are
            // enumerated directly.
            return new Field(
                                                    field.FieldId,
                                                    field.FieldName,
                                                    field.IsMultiValue,
                                                    field.Type,
                                                    field.DeriveFieldsFormat,
                                                    components,
                                                    field.SetValues.ToImmutableArray(),
                                                    field.Metadata != null ? field.Metadata.Select(m => new MetadataEntry(m.Key, m.Value)).ToImmutableArray() : ImmutableArray<MetadataEntry>.Empty,
                                                    field.RuleSet != null ? MapRuleSet(field.RuleSet) : null,
                                                    field.DefaultValue);
        }
    }
}
