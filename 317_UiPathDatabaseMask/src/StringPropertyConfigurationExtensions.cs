using System.Data.Entity.ModelConfiguration.Configuration;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Extension methods on the <see cref="StringPropertyConfiguration"> that allow adding the mask annotation on string properties
    /// </summary>
    public static class StringPropertyConfigurationExtensions {
        /// <summary>
        /// Adds the annotation with the default mask.
        /// </summary>
        /// <param name="property">The property for which the mask annotation should be generated</param>
        /// <returns>The instance on which the method was called</returns>
        public static StringPropertyConfiguration HasDefaultMaskAnnotation(this StringPropertyConfiguration property) {
            // Each call replaces any earlier mask annotation on the column, because all masks
            // share the same annotation name.
            return property.HasColumnAnnotation(MaskAnnotation.AnnotationName, new MaskAnnotation(new MaskAttribute(MaskType.Default)));
        } 

        /// <summary>
        /// Adds the annotation with the email mask.
        /// </summary>
        /// <param name="property">The property for which the mask annotation should be generated</param>
        /// <returns>The instance on which the method was called</returns>
        public static StringPropertyConfiguration HasEmailMaskAnnotation(this StringPropertyConfiguration property) {
            // The email mask takes no settings, so the attribute carries only its type.
            return property.HasColumnAnnotation(MaskAnnotation.AnnotationName, new MaskAnnotation(new MaskAttribute(MaskType.Email)));
        }

        /// <summary>
        /// Adds the annotation with the random mask.
        /// </summary>
        /// <param name="property">The property for which the mask annotation should be generated</param>
        /// <param name="startRange">The start of the random range</param>
        /// <param name="endRange">The end of the random range</param>
        /// <returns>The instance on which the method was called</returns>
        public static StringPropertyConfiguration HasRandomMaskAnnotation(this StringPropertyConfiguration property, int startRange, int endRange) {
            // The range is passed through as given; nothing here checks that startRange is not
            // greater than endRange.
            return property.HasColumnAnnotation(MaskAnnotation.AnnotationName, new MaskAnnotation(new MaskAttribute(MaskType.Random) { 
                StartRange = startRange,
                EndRange = endRange
            }));
        }

        /// <summary>
        /// Adds the annotation with the custom mask.
        /// </summary>
        /// <param name="property">The property for which the mask annotation should be generated</param>
        /// <param name="prefix">The number of characters to expose from the beginning of the string</param>
        /// <param name="padding">The string to use as mask</param>
        /// <param name="suffix">The number of characters to expose from the end of the string</param>
        /// <returns>The instance on which the method was called</returns>
        public static StringPropertyConfiguration HasCustomStringMaskAnnotation(this StringPropertyConfiguration property, int prefix, string padding, int suffix) {
            // Prefix and suffix count exposed characters, and padding replaces the middle; for
            // example prefix 1, padding "XXX", suffix 2 turns "Jonathan" into "JXXXan".
            return property.HasColumnAnnotation(MaskAnnotation.AnnotationName, new MaskAnnotation(new MaskAttribute(MaskType.CustomString) {
                Prefix = prefix,
                Padding = padding,
                Suffix = suffix
            }));
        }
    }
}
