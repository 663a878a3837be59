/*
 * Groups feature, help and per-document-type customization settings into one plain data object.
 */
namespace UiPath.TorvaVio.ValidationStation.DTO.Customization
{
    internal class CustomizationInfo
    {
        public FeatureCustomization FeatureCustomization { get; set; }
        public HelpCustomization HelpCustomization { get; set; }
        public DocumentTypeCustomization[] DocumentTypeCustomizations { get; set; }

        /// <summary>
        /// Returns an instance whose three properties are all null, since none of them has an
        /// initializer.
        /// </summary>
        public static CustomizationInfo UseDefaults() => new CustomizationInfo();
    }
}
