/*
 * Builds the validation screen's customization settings from the document taxonomy. It fetches the
 * taxonomy for the operation context and starts from the default customization info. It then
 * replaces that info's document-type customizations with one entry per taxonomy document type.
 * Each entry lists the type field first and then every field of the type, all editable by tokens
 * and by area, with null passed as the string argument.
 */
using System.Threading.Tasks;

using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;

using System.Collections.Generic;
using System.Linq;

using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.TorvaVio.ValidationStation.Providers
{
    internal class CustomizationsProvider : ICustomizationsProvider
    {
        private readonly ITaxonomyProvider _taxonomyProvider;

        public CustomizationsProvider(ITaxonomyProvider taxonomyProvider)
        {
            _taxonomyProvider = taxonomyProvider;
        }

        /// <summary>
        /// The taxonomy is awaited before the result is built. A taxonomy with no document types
        /// yields an empty customization array, which replaces whatever the defaults held.
        /// </summary>
        public virtual async Task<CustomizationInfo> GetCustomizationInfo(OperationContext context)
        {
            var documentTaxonomy = await _taxonomyProvider.GetDocumentTaxonomy(context).ConfigureAwait(false);

            var result = CustomizationInfo.UseDefaults();

            result.DocumentTypeCustomizations =
                documentTaxonomy.DocumentTypes.Select(Customize).ToArray();

            return result;
        }

        private static DocumentTypeCustomization Customize(DocumentType documentType)
        {
            // The document type field is added before the regular fields, so it always comes first
            // in the array; it gets the same two capabilities as the others.
            var fieldCustomizations = new List<FieldCustomization>
                                          {
                                              new FieldCustomization(
                                                  documentType.TypeField.FieldId,
                                                  new[]
                                                      {
                                                          EditReferenceCapabilities.Tokens,
                                                          EditReferenceCapabilities.Area

                                                      },
                                                  null as string)
                                          };

            fieldCustomizations.AddRange(
                documentType.Fields.Select(
                    field =>
                        new FieldCustomization(
                            field.FieldId,
                            new[] { EditReferenceCapabilities.Tokens, EditReferenceCapabilities.Area },
                            null as string)));

            return new DocumentTypeCustomization(documentType.DocumentTypeId, fieldCustomizations.ToArray());
        }
    }
}
