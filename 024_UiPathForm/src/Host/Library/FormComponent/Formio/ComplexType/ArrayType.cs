/*
 * Builds the schema for an array field. It passes the array's element type, such as int for int[],
 * to the shared collection logic in the base class, along with the same key, label, read-only flag
 * and depth.
 */
using System;
using UiPath.Form.ActivityLibrary.FormComponent;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout;


namespace UiPath.Form.Host.Library.FormComponent.Formio.ComplexType
{
    internal class ArrayType : CollectionTypeBase
    {
        public override string GetSchema(System.Type type, string key, string label, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            string collectionSchema = string.Empty;
            Type elementType = type.GetElementType();
            collectionSchema = base.GetSchema(elementType, key, label, isReadOnly, depth, additionalParams);
            return collectionSchema;
        }
    }
}
