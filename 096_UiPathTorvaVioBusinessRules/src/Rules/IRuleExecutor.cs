/*
 * Contract for a rule that checks one field context and returns a boolean.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public interface IRuleExecutor
    {
        bool Execute(IFieldContext context);
    }
}
