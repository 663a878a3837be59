/*
 * Non-generic view of a type's audit settings that filters property names and flattens objects or
 * lists into string maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.Core.Audit.Interfaces
{
    public interface IAuditorTypeConfigurator
    {
        Type EntityType { get; }

        bool ShouldIgnoreProperty(string prop);

        Dictionary<string, string> ParseObject(object item);

        List<Dictionary<string, string>> ParseList(IEnumerable list);
    }
}
