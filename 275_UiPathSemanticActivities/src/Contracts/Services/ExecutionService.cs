/*
 * Performs clicks and value entry on elements of a previously extracted DOM, whose RawDOM must
 * hold the Schema produced by extraction. Both operations first find the element by its numeric Id
 * through GetDOMElement, then open a browser debugger scope attached to the schema's root node and
 * keep it alive until the action completes. Clicking goes straight to the action service on the
 * element's node, choosing the input method from whether the scope attached. Setting a value is
 * instead expressed as schema matching: a one-element manual source schema is mapped onto the
 * extracted schema and applied through the execute-schema service.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Contracts.Services
{
    internal class ExecutionService : IExecutionService
    {
        private readonly IExecuteSchemaWithDriverService _executeSchemaService;
        private readonly IExecutionActionService _executionActionService;
        private readonly IBrowserDebuggerScopeFactory _browserDebuggerScopeFactory;
        private readonly IDriverService _driverService;

        public ExecutionService(IExecuteSchemaWithDriverService executeSchemaService, IExecutionActionService executionActionService, IBrowserDebuggerScopeFactory browserDebuggerScopeFactory, IDriverService driverService)
        {
            _executeSchemaService = executeSchemaService;
            _executionActionService = executionActionService;
            _browserDebuggerScopeFactory = browserDebuggerScopeFactory;
            _driverService = driverService;
        }

        public async Task ClickAsync(DOM dom, int elementId, CancellationToken token)
        {
            var schema = (Schema)dom.RawDOM;
            var domElement = GetDOMElement(dom, elementId);
            // Only elements backed by a DOMRawUiNodeElement carry a node to click; a found element
            // without one is rejected here.
            var element = (domElement.RawElement as DOMRawUiNodeElement)?.Node;
            if (element == null)
            {
                throw new InvalidOperationException($"Invalid element id {elementId}. NO underlying node");
            }

            using var scope = _browserDebuggerScopeFactory.CreateScope();
            
            await scope.AttachAsync(schema.Node, token);

            // Simulated input is used only when the debugger scope managed to attach; otherwise
            // the click falls back to non-simulated input.
            await _executionActionService.ClickAsync(element, scope.IsAttached ? UIAutomationNext.Enums.InputMethod.Simulate : UIAutomationNext.Enums.InputMethod.NoSimulate, token);
        }

        public async Task SetValueAsync(DOM dom, int elementId, string value, CancellationToken token)
        {
            var schema = (Schema) dom.RawDOM;
            var domElement = GetDOMElement(dom, elementId);
            // The using declaration keeps the scope open until ApplyAsync returns, so the whole
            // schema execution runs inside it.
            using var scope = _browserDebuggerScopeFactory.CreateScope();
            await scope.AttachAsync(schema.Node, token);
            var browserType = _driverService.GetBrowserType(schema.Node);

            domElement = domElement.Clone(null, new UIAutomationCore.Optional<string>(null), null, null);
            // The source element pairs the target's identifier with the value to type, so the
            // mapping below tells the executor to write that value into the target element.
            var elementForSchematching = SchemaElement.KeyValue(domElement.GetIdentifier(), value);
            var request = new ExecuteSchemaRequest
            {
                TargetApp = schema.Node,
                BrowserType = browserType,
                DebuggerScope = scope, 
                Callback = ExecutionCallbackNoImpl.Instance,
                SchemaMatching = new SchemaMatching
                {
                    SourceSchema = new Schema(DetectionType.Manual, new[] { elementForSchematching })
                    {
                        IndicateElementData = new IndicateElementData { Node = schema.Node, BrowserType = browserType }
                    }, 
                    TargetSchema = schema,
                    Mappings = new[]
                    {
                        new SchemaMatchingElement
                        {
                            SourceElement = elementForSchematching,
                            TargetElement = domElement
                        }    
                    },
                    Origin = SchemaMatchingOrigin.None
                }
            };

            await _executeSchemaService.ApplyAsync(request, token);
        }

        /// <summary>
        /// Looks first among the schema's elements, then among its raw elements, wrapping a raw
        /// match in a new SchemaElement; a RawDOM that is not a Schema, or an unknown Id, ends in
        /// the exception below.
        /// </summary>
        private static ISchemaElement GetDOMElement(DOM dom, int elementId)
        {
            var schema = dom.RawDOM as Schema;
            var domElement = schema?.GetElements().FirstOrDefault(e => e.RawElement is DOMRawUiNodeElement domElement && domElement.Id == elementId);
            if (domElement == null)
                {
                var rawDomElement = schema?.RawElements.OfType<DOMRawUiNodeElement>().FirstOrDefault(e => e.Id == elementId);
                if (rawDomElement != null)
                {
                    // The element name falls back from TextAnchor to Text to Value to empty; e.g.
                    // no anchor and Text "Submit" gives the name "Submit".
                    domElement = new SchemaElement(rawDomElement.TextAnchor ?? rawDomElement.Text ?? rawDomElement.Value ?? string.Empty){RawElement = rawDomElement};
                }
            }
            
            if (domElement == null)
            {
                throw new InvalidOperationException($"Invalid element id {elementId}. Not found in schema");
            }

            return domElement;
        }
    }
}
