/*
 * Supplies the validation station settings used while editing a template. It loads the stored
 * results and the taxonomy for the operation, builds per-field editing capabilities for every
 * document type, sets a help text whose flag depends on whether the type field already has tokens,
 * and turns off language selection and exception reporting. Both loads are awaited one after the
 * other before anything is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;
using UiPath.TorvaVio.ValidationStation.Providers;
using Resources = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration
{
    internal class TemplateManagerCustomizationsProvider : ICustomizationsProvider
    {
        private readonly IContentProvider _store;
        protected readonly ITaxonomyProvider _taxonomyProvider;

        public TemplateManagerCustomizationsProvider(IContentProvider store, ITaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(store, nameof(store));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _store = store;
            _taxonomyProvider = taxonomyProvider;
        }

        public async Task<CustomizationInfo> GetCustomizationInfo(OperationContext context)
        {
            var data = await _store.GetResults(context).ConfigureAwait(false);
            var taxonomy = await _taxonomyProvider.GetDocumentTaxonomy(context).ConfigureAwait(false);
            // True only when a logical document exists and its type field reference has at least
            // one token; with no logical document the lifted comparison null > 0 gives false.
            var canEdit = data.LogicalDocument?.DocumentTypeField.Reference.Tokens.Length > 0;

            var info = new CustomizationInfo();
            info.DocumentTypeCustomizations = Customize(taxonomy);

            // The help customization receives the inverse of canEdit, so it gets true when no type
            // field tokens exist yet.
            info.HelpCustomization = new HelpCustomization(Resources.ValidationStationExplanationText, !canEdit, null);

            info.FeatureCustomization = new FeatureCustomization
            {
                DisableLanguageSelection = true,
                DisableReportException = true,
            };
            return info;
        }

        private static DocumentTypeCustomization[] Customize(Data.Taxonomy.DocumentTaxonomy taxonomy)
        {
            // One customization per document type, in taxonomy order.
            return taxonomy.DocumentTypes.Select(Customize).ToArray();
        }

        /// <summary>
        /// The type field comes first and takes words only. Evidence fields also take words only (the
        /// matching info is made of the words under them), and all other fields take words or a
        /// drawn area.
        /// </summary>
        private static DocumentTypeCustomization Customize(Data.Taxonomy.DocumentType documentType)
        {
            // The type field entry is added before the others so it stays first in the resulting
            // array.
            var customizations = new List<FieldCustomization>
            {
                new FieldCustomization(
                    documentType.TypeField.FieldId,
                    new[] { EditReferenceCapabilities.Tokens }),
            };
            customizations.AddRange(documentType.Fields.Select(field =>
            {
                // Evidence fields are recognised only by their id, through the same conventions
                // class that the taxonomy helper uses to name page evidence fields.
                var isEvidenceField = IntegrationConventions.IsEvidenceFieldId(field.FieldId);
                return new FieldCustomization(
                    field.FieldId,
                    isEvidenceField ? new[] { EditReferenceCapabilities.Tokens } : new[] { EditReferenceCapabilities.Tokens, EditReferenceCapabilities.Area });
            }));
            return new DocumentTypeCustomization(documentType.DocumentTypeId, customizations.ToArray());
        }
    }
}
