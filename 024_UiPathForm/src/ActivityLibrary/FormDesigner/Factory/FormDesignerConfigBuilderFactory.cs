/*
 * Chooses the designer-config builder for a schema generator type.
 */
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.FormDesigner.Formio;
using System;

namespace UiPath.Form.ActivityLibrary.FormDesigner.Factory
{
    public class FormDesignerConfigBuilderFactory
    {
        public static IFormDesignerConfigBuilder GetBuilderConfig(SchemaGeneratorType generatorType)
        {
            switch (generatorType)
            {
                case SchemaGeneratorType.formio:
                    return new FormIoDesignerConfigBuilder();
                default:
                    // formio is the only mapped member; any other value, including the default 0,
                    // throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(generatorType), generatorType, null);
            }
        }
    }
}
