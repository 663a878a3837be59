using System;
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using System.Reflection;

namespace UiPath.DatabaseMask {
    /// <summary>
    /// The convention of the mask annotation. Upon finding an attribute on one of the tracked entities, it is turned into an annotation <see cref="MaskAnnotation">
    /// This convention is the link between the annotation and the logic to generate or modify a migration. More precisely, in the <see cref="MaskAnnotationConvention.MaskAnnotationConvention()">
    /// constructor, we tell the framework that when an annotation of the expected type is found, to call the send lambda, effectively generating the annotation.
    /// </summary>
    public class MaskAnnotationConvention : AttributeToColumnAnnotationConvention<MaskAttribute, MaskAnnotation> {
        /// <summary>
        /// Default constructor of the convention. We must tell the framework what to do when the annotation is found, so we pass a lambda that does just that.
        /// </summary>
        public MaskAnnotationConvention() : base(MaskAnnotation.AnnotationName, (PropertyInfo propInfo, IList<MaskAttribute> attributes) => {
            // Single throws if the list is empty or holds more than one attribute, so a property
            // can carry only one mask.
            MaskAttribute maskAttr = attributes.Single();
            // The annotation keeps both the property and the attribute; its ToString output is
            // what the migration stores as the column annotation value.
            return new MaskAnnotation(propInfo, maskAttr);
        }) { }
    }
}
