using System;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// Utility functions
    /// </summary>
    public class Functions {

        /// <summary>
        /// These functions are stateless, so one instance of each is shared by every caller.
        /// </summary>
        private static IMaskFunction DEFAULT_FUNCTION = new DefaultFunction();
        private static IMaskFunction EMAIL_FUNCTION = new EmailFunction();

        /// <summary>
        /// Returns a default instance of the <see cref="DefaultFunction">
        /// </summary>
        public static IMaskFunction Default() {
            return DEFAULT_FUNCTION;
        }

        /// <summary>
        /// Returns a default instance of the <see cref="EmailFunction">
        /// </summary>
        public static IMaskFunction Email() {
            return EMAIL_FUNCTION;
        }

        /// <summary>
        /// Returns an instance of <see cref="RandomFunction"> with the defined range
        /// </summary>
        /// <param name="startRange">The start of the range</param>
        /// <param name="endRange">The end of the range</param>
        /// <returns>An instance of <see cref="RandomFunction"> with the defined range</returns>
        public static IMaskFunction Random(int startRange, int endRange) {
            // A new instance is made on each call because every instance carries its own range.
            return new RandomFunction(startRange, endRange);
        }

        /// <summary>
        /// Returns an instance of the <see cref="CustomStringFunction">
        /// </summary>
        /// <returns>An instance of <see cref="CustomStringFunction"> with the given prefix, padding and suffix</returns>
        public static IMaskFunction CustomString(int prefix, string padding, int suffix) {
            // A new instance is made on each call because every instance carries its own settings.
            return new CustomStringFunction(prefix, padding, suffix);
        }

        /// <summary>
        /// Returns an instance of <see cref="IMaskFunction"> based on the mask annotation
        /// </summary>
        /// <param name="maskAnnotation">The mask annotation</param>
        /// <returns>An instance of <see cref="IMaskFunction"> based on the mask annotation</returns>
        public static IMaskFunction MaskAnnotationToMaskFunction(MaskAnnotation maskAnnotation) {
            // Only the attribute matters; the annotation's property is ignored when choosing the
            // mask.
            return MaskAttributeToMaskFunction(maskAnnotation.MaskAttribute);
        }

        /// <summary>
        /// Returns an instance of <see cref="IMaskFunction"> based on the mask attribute
        /// </summary>
        /// <param name="maskAttribute">The mask attribute</param>
        /// <returns>An instance of <see cref="IMaskFunction"> based on the mask attribute</returns>
        public static IMaskFunction MaskAttributeToMaskFunction(MaskAttribute maskAttribute) {
            // A null attribute fails here with a NullReferenceException before any mask type is
            // checked.
            switch (maskAttribute.Type) {
                case MaskType.Default:
                    return Default();
                case MaskType.Email:
                    return Email();
                case MaskType.CustomString:
                    return CustomString(maskAttribute.Prefix, maskAttribute.Padding, maskAttribute.Suffix);
                case MaskType.Random:
                    return Random(maskAttribute.StartRange, maskAttribute.EndRange);
                default:
                    // Reached only for a MaskType value that has no case above.
                    throw new ArgumentException("Mask type not suppored", maskAttribute.Type.ToString());
            }
        }
    }
}
