/*
 * Builds the schema for a generic collection field. It passes the first generic type argument,
 * such as string for List<string>, to the base collection logic. A type with no generic arguments
 * gets an empty string.
 */
using System;
using System.Linq;
using UiPath.Form.ActivityLibrary.FormComponent;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout;

namespace UiPath.Form.Host.Library.FormComponent.Formio.ComplexType
{
    internal class ListType : CollectionTypeBase
    {
        public override string GetSchema(System.Type type, string key, string label, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            string collectionSchema = string.Empty;
            if (type.GetGenericArguments().Count() > 0)
            { 
                Type elementType = type.GetGenericArguments()[0];
                collectionSchema = base.GetSchema(elementType, key, label, isReadOnly, depth, additionalParams);
            }
            return collectionSchema;
        }
    }
}
