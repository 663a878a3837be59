/*
 * Turns a sequence of argument values into one serialized string.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public interface IArgumentValuesSerializer
    {
        string Serialize(IEnumerable<ArgumentValue> values);
    }
}
