using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Application.Attributes;

/// <summary>
///     A string that, when given, must be well-formed JSON; no value passes.
/// </summary>
public sealed class RequireValidJsonAttribute : ValidationAttribute
{
    /// <inheritdoc />
    public override bool IsValid(object value)
    {
        var text = value as string;
        if (string.IsNullOrEmpty(text))
        {
            return true;
        }

        try
        {
            JToken.Parse(text);
            return true;
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {
            return false;
        }
    }
}
