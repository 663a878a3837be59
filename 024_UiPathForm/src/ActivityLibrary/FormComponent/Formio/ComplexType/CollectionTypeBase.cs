/*
 * Builds a form.io editgrid whose columns are generated from a type's public properties. Each
 * property whose type name is in Constants.SupportedDataTypes goes to FormioComponentFactory, and
 * the child schemas are joined with commas between a grid prefix and a postfix. Depth grows by one
 * per nesting level, and generation stops past Constants.AllowedSchemaGenerationDepthLevel.
 */
using UiPath.Form.ActivityLibrary.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UiPath.Form.ActivityLibrary.FormComponent.Factory;
using UiPath.Form.ActivityLibrary.Utilities;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType
{
    internal abstract class CollectionTypeBase : FormComponentBase
    {
        public override string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            string gridSchema = string.Empty;
            var componentsSchemaBuilder = new StringBuilder();
            // Past the depth limit an empty string is returned, which ends recursion through
            // nested class properties.
            if (depth > Constants.AllowedSchemaGenerationDepthLevel)
            {
                return gridSchema;
            }
            // Only reference types other than string get a grid; any other type yields an empty
            // string.
            if (type.IsClass && !type.IsPrimitive && type.Name != typeof(string).Name)
            {
                var classProperties = new List<PropertyInfo>(type.GetProperties());
                componentsSchemaBuilder.Append(GetGridPrefix(label, key, isReadOnly));
                foreach (PropertyInfo property in classProperties)
                {
                    if ((Constants.SupportedDataTypes.Contains(property.PropertyType.Name)) )
                    {
                        var propertyType = property.PropertyType;                       
                        var formIoComponent = FormioComponentFactory.GetComponent(propertyType);

                        //we might return null for some components (eg:IList since its not a supported type)
                        if (formIoComponent != null)
                        {
                            // The null literal binds to the Type overload, since Type is more
                            // specific than object.
                            componentsSchemaBuilder.Append(formIoComponent.GetSchema(null, property.Name, property.Name, isReadOnly, depth + 1, additionalParams));
                            componentsSchemaBuilder.Append(",");
                        }
                    }
                }

                // TrimEnd removes every trailing comma, so a,b, becomes a,b before the closing
                // brackets; with no usable property the grid has an empty components array.
                gridSchema = componentsSchemaBuilder.ToString().TrimEnd(',') + GetGridPostfix();
            }

            return gridSchema;
        }

        private string GetGridPrefix(string label, string key, bool isReadOnly)
        {
            // Lower-casing the bool writes true or false as a JSON literal.
            return @"{""label"": """ + label + @""",""key"": """ + key + @""",""type"": ""editgrid"",""input"": true,""disabled"":" + isReadOnly.ToString()?.ToLower() +",\"components\": [";
        }

        private string GetGridPostfix()
        {
            return @"]}";
        }
    }
}
