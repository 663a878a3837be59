/*
 * Chooses the table execution strategy for a matched SAP element by reading the framework variant
 * of its DOM node. The strategy instance is fetched from the service resolver, so its lifetime
 * depends on how that resolver registers it. A null result means no SAP table strategy applies.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Execution;
// A factory that returns a SAP table execution strategy based on frameworkVariant. 
internal class SAPTableExecutionStrategyFactory
{
    readonly IServiceResolver _serviceProvider;
    public SAPTableExecutionStrategyFactory(IServiceResolver serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
    public ITableStrategy GetStrategy(SchemaMatchingElement element)
    {
        // All three conditions must hold: the target wraps a raw UI node, that node is a DOM node,
        // and its DOM element is present.
        if (element.TargetElement.TryGetRawUiNodeElement(out var rawElement) &&
            rawElement is DOMRawUiNodeElement domElement &&
            domElement.DOMElement != null)
        {
            // The integer variant is cast to SAPVariant; any value other than Fiori or WebGui
            // yields null.
            return (SAPVariant)domElement.DOMElement.FrameworkVariant switch
            {
                SAPVariant.Fiori => _serviceProvider.Get<SAPFioriTableExecution>(),
                SAPVariant.WebGui => _serviceProvider.Get<SAPWebGuiTableExecution>(),
                _ => null
            };
        }
        return null;
    }
}
