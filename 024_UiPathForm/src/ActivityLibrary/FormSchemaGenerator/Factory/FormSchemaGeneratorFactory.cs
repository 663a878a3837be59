/*
 * Returns the schema generator for a requested type; a formio request creates and stores a new
 * FormioSchemaGenerator each time.
 */
using System.Activities.Presentation.Model;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.Utilities;

namespace UiPath.Form.ActivityLibrary.FormSchemaGenerator.Factory
{
    /// <summary>
    /// Factory implementation to return concrete implementation of IFormSchemaGenerator
    /// </summary>
    public static class FormSchemaGeneratorFactory
    {
        /// <summary>
        /// Any other type returns the last stored instance, or null before the first formio
        /// request.
        /// </summary>
        private static IFormSchemaGenerator _formSchemaGenerator;

        public static IFormSchemaGenerator GetSchemaGenerator(SchemaGeneratorType schemaGeneratorType)
        {
            if (schemaGeneratorType == SchemaGeneratorType.formio)
            {
                _formSchemaGenerator = new Formio.FormioSchemaGenerator();
            }
            return _formSchemaGenerator;
        }
    }
}
