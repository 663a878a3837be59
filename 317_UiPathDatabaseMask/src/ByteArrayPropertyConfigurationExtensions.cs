using System.Data.Entity.ModelConfiguration.Configuration;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Extension methods on the <see cref="BinaryPropertyConfiguration"> that allow adding the mask annotation on byte array properties
    /// </summary>
    public static class ByteArrayPropertyConfigurationExtensions {
        /// <summary>
        /// Adds the annotation with the default mask.
        /// </summary>
        /// <param name="property">The property for which the mask annotation should be generated</param>
        /// <returns>The instance on which the method was called</returns>
        public static BinaryPropertyConfiguration HasDefaultMaskAnnotation(this BinaryPropertyConfiguration property) {
            // Binary columns only get the default mask here, since the other masks in this library
            // take string settings.
            return property.HasColumnAnnotation(MaskAnnotation.AnnotationName, new MaskAnnotation(new MaskAttribute(MaskType.Default)));
        }
    }
}
