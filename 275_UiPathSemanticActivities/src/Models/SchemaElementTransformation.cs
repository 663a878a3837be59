/*
 * Pairs a schema element with a transformation command, building a ValueTransformation from the
 * element's identifier, the command and the element's raw value as read at construction.
 */
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaElementTransformation
{
    public SchemaElementTransformation(ISchemaElement element, string transformationCommand)
    {
        Element = element;
        Transformation = new ValueTransformation(Element.GetIdentifier(), transformationCommand, Element.RawValue);
    }
    
    public ISchemaElement Element { get;  }

    public ValueTransformation Transformation { get;  }
}
