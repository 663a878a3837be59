/*
 * Reverses TaxonomyContractMapper, turning internal taxonomy types into new contract objects with
 * fresh arrays on every call. Map(DocumentTaxonomy) stamps a fixed DataContractVersion and
 * converts types, groups and languages in order. MapField recurses through Components just as the
 * contract mapper does. A round trip turns null metadata into an empty array, so the output may
 * differ from the original contract there.
 */
using System.Linq;
using uiPathModels = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    /// <summary>
    /// Maps transfer model classes from UiPath.TorvaVio.Data to the taxonomy contract models
    /// </summary>
    internal static class TaxonomyModelMapper
    {
        /// <summary>
        /// Every output gets version "1.1", whatever the source held. Inside Select, the
        /// Map(DocumentType) overload is picked because it matches the element type.
        /// </summary>
        internal static uiPathModels.DocumentTaxonomy Map(DocumentTaxonomy taxonomy)
        {
            return new uiPathModels.DocumentTaxonomy
            {
                DataContractVersion = "1.1",
                DocumentTypes = taxonomy.DocumentTypes.Select(Map).ToArray(),
                Groups = taxonomy.Groups.Select(MapGroup).ToArray(),
                SupportedLanguages = taxonomy.SupportedLanguages.Select(MapLanguage).ToArray()
            };
        }

        /// <summary>
        /// Public so that one document type can be converted without wrapping it in a taxonomy.
        /// </summary>
        public static uiPathModels.DocumentType Map(DocumentType documentType)
        {
            return new uiPathModels.DocumentType
            {
                Category = documentType.Category,
                DocumentTypeId = documentType.DocumentTypeId,
                Group = documentType.Group,
                Name = documentType.Name,
                OptionalUniqueIdentifier = documentType.OptionalUniqueIdentifier,
                Fields = documentType.Fields.Select(MapField).ToArray(),
                TypeField = MapTypeField(documentType.TypeField),
            };
        }

        private static uiPathModels.TypeField MapTypeField(TypeField typeField)
        {
            return new uiPathModels.TypeField
            {
                FieldName = typeField.FieldName,
                FieldId = typeField.FieldId
            };
        }

        private static uiPathModels.Field MapField(Field field)
        {
            // Child fields are converted recursively before the parent object is built, so the
            // contract tree has the same shape as the internal one.
            var components = field.Components.Select(MapField).ToArray();
            // A default or empty Metadata array becomes an empty contract array, never null. For
            // example, a contract field with null metadata becomes Empty through
            // TaxonomyContractMapper and then comes back as a zero-length array. RuleSet null
            // stays null.
            return new uiPathModels.Field
            {
                FieldId = field.FieldId,
                FieldName = field.FieldName,
                DeriveFieldsFormat = field.DeriveFieldsFormat,
                IsMultiValue = field.IsMultiValue,
                Components = components,
                SetValues = field.SetValues.ToArray(),
                Metadata = field.Metadata.IsDefaultOrEmpty ? new uiPathModels.MetadataEntry[] { } : field.Metadata.Select(m => new uiPathModels.MetadataEntry { Key = m.Key, Value = m.Value }).ToArray(),
                Type = field.Type,
                RuleSet = field.RuleSet != null ? MapRuleSet(field.RuleSet) : null,
                DefaultValue = field.DefaultValue,
            };
        }

        /// <summary>
        /// Rules are converted one by one in order, and Criticality is copied as it is.
        /// </summary>
        private static uiPathModels.RuleSet MapRuleSet(RuleSet ruleSet)
        {
            return new uiPathModels.RuleSet
            {
                Criticality = ruleSet.Criticality,
                Rules = ruleSet.Rules.Select(MapRule).ToArray()
            };
        }

        private static uiPathModels.Rule MapRule(Rule rule)
        {
            return new uiPathModels.Rule
            {
                Name = rule.Name,
                Type = rule.Type,
                LogicalOperator = rule.LogicalOperator,
                ComparisonOperator = rule.ComparisonOperator,
                Expression = rule.Expression,
                SetValues = rule.SetValues.ToArray()
            };
        }

        /// <summary>
        /// Categories are copied to a new array in the same order.
        /// </summary>
        private static uiPathModels.DocumentGroup MapGroup(DocumentGroup group)
        {
            return new uiPathModels.DocumentGroup
            {
                Name = group.Name,
                Categories = group.Categories.ToArray(),
            };
        }

        private static uiPathModels.LanguageInfo MapLanguage(LanguageInfo info)
        {
            return new uiPathModels.LanguageInfo
            {
                Code = info.Code,
                Name = info.Name,
            };
        }
    }
}
