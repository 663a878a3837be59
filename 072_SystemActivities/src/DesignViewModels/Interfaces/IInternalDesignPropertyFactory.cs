/*
 * Internal factory that creates a DesignProperty for a given property type.
 */
using System;

namespace System.Activities.DesignViewModels.Interfaces;

internal interface IInternalDesignPropertyFactory
{
    DesignProperty CreateInstanceFor(Type propertyType);
}
