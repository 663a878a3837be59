using System.Reflection;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Represents the mask annotation that gets generated when creating the migration
    /// </summary>
    public class MaskAnnotation {
        /// <summary>
        /// The name of the annotation
        /// </summary>
        public const string AnnotationName = "Mask";

        /// <summary>
        /// Creates a new instance of <see cref="MaskAnnotation"> with the given attribute
        /// </summary>
        /// <param name="maskAttribute">The attribute to use when contrsucting the annotation</param>
        public MaskAnnotation(MaskAttribute maskAttribute) {
            // The annotation built here has no PropertyInfo, which stays null; only the attribute
            // is needed to produce the mask representation.
            MaskAttribute = maskAttribute;
        }

        /// <summary>
        /// Creates a new instance of <see cref="MaskAnnotation"> with the given property and attribute
        /// </summary>
        /// <param name="propertyInfo">The property on which the attribute is defined</param>
        /// <param name="maskAttribute">The attribute to use when contrsucting the annotation</param>
        public MaskAnnotation(PropertyInfo propertyInfo, MaskAttribute maskAttribute) {
            // Used by the convention, which passes the property the attribute was found on.
            PropertyInfo = propertyInfo;
            MaskAttribute = maskAttribute;
        }

        /// <summary>
        /// The attribute with which the annotation was constructed
        /// </summary>
        public MaskAttribute MaskAttribute { get; private set; }

        /// <summary>
        /// The property on which the annotations was defined
        /// </summary>
        public PropertyInfo PropertyInfo { get; private set; }

        /// <summary>
        /// Gets the string representation of the annotation
        /// </summary>
        /// <returns>The string representation of the annotation</returns>
        public override string ToString() {
            // Quotes are escaped with a backslash because the string ends up inside a generated C#
            // migration literal; for example partial(1, "XX", 2) becomes partial(1, \"XX\", 2).
            return Functions.MaskAnnotationToMaskFunction(this).GetRepresentation().Replace("\"", "\\\"");
        }
    }
}
