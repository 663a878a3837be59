/*
 * Builds a nested Formio schema for a class-typed field. It reads the type's public properties,
 * asks the component factory for a component for each property type, and joins their schemas with
 * commas. The joined list is wrapped first in a container layout and then in a panel layout, both
 * named after the type. Depth rises by one at each level of nesting. Past the allowed depth an
 * empty string comes back, which stops recursion through deeply nested or self-referencing types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UiPath.Form.ActivityLibrary.FormComponent;
using UiPath.Form.ActivityLibrary.FormComponent.Factory;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout;
using UiPath.Form.ActivityLibrary.Utilities;
using System.Text;

namespace UiPath.Form.Host.Library.FormComponent.Formio.ComplexType
{
    internal class EntityType : FormComponentBase
    {
        private readonly IFormLayoutComponent _formContainerComponent = new ContainerLayoutComponent();
        private readonly IFormLayoutComponent _formPanelComponent = new PanelLayoutComponent();
        

        public override string GetSchema(Type type, string key, string label, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            string schema = string.Empty;
            
            // The property loop skips empty results, so a class nested too deep drops out of its
            // parent's schema.
            if ((depth > Constants.AllowedSchemaGenerationDepthLevel))
            {
                return schema;
            }

            schema = GetEntityClassSchema(type,isReadOnly,depth,additionalParams);

            // A class with no usable properties yields an empty string here and gets no container
            // or panel.
            if (string.IsNullOrEmpty(schema)) { return schema; }

            // Order matters here: the container wraps the field list, and then the panel wraps the
            // container.
            schema = _formContainerComponent.GetSchema(type.Name, key, schema, true);
            schema = _formPanelComponent.GetSchema(type.Name, key, schema, false);

            return schema;
        }

        private string GetEntityClassSchema(Type type, bool isReadOnly, int depth, FormComponentOptions additionalParams)
        {
            IFormComponent formComponent;

            StringBuilder builder = new StringBuilder();
            List<PropertyInfo> properties = new List<PropertyInfo>(type.GetProperties());
            
            foreach (PropertyInfo property in properties)
            {
                // A null component means the factory has no mapping for that property type, so the
                // property is left out.
                formComponent = FormioComponentFactory.GetComponent(property.PropertyType, null);
                string formCompSchema = string.Empty;

                if (formComponent != null)
                {
                    // The property name serves as both key and label, and depth + 1 lets the limit
                    // check cut off deep nesting.
                    formCompSchema = formComponent.GetSchema(property.PropertyType, property.Name, property.Name ?? "", isReadOnly, depth + 1, additionalParams);

                    if (!string.IsNullOrEmpty(formCompSchema))
                    {
                        builder.Append(formCompSchema);
                        // Each schema is followed by a comma, and TrimEnd on return strips the
                        // last one, so properties A and B give "{A},{B}".
                        builder.Append(",");
                    }
                }
            }

            return builder?.ToString().TrimEnd(',');
        }
    }
}
