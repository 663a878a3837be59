/*
 * An object node of the text model whose named properties are themselves parameter models.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Models;

public class ObjectModel : ParameterModel
{
    public IDictionary<string, ParameterModel> Properties { get; set; } = new ConcurrentDictionary<string, ParameterModel>();

    public static ObjectModel From(params (string, ParameterModel)[] values)
    {
        var obj = new ObjectModel();
        // A duplicate or null name makes Add throw.
        foreach (var (item1, item2) in values)
        {
            obj.Properties.Add(item1, item2);
        }

        return obj;
    }
}
