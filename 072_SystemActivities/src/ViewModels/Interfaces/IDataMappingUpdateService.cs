/*
 * Converts a data mapping expression into an InArgument of a new type for a named property.
 */
using System.Activities.ViewModels.Entities;

namespace System.Activities.ViewModels.Interfaces;

public interface IDataMappingUpdateService
{
    InArgument ConvertDataMappingValue(Activity expression, Type newArgumentType, string propertyName);
}
