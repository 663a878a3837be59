/*
 * Holds the shared mutable state for one execution run, which strategies and transitions read and
 * update. It covers the target app, target and label nodes, window handles, browser type, input
 * method, schema matching and callback. It also carries the service resolver used to obtain
 * dependencies.
 */
namespace UiPath.Semantic.Activities.Execution.Engine
{
    using UiPath.Semantic.Activities.Collection;
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;
    using UiPath.Semantic.Activities.Execution.Engine.Models;
    using UiPath.Semantic.Activities.Models;
    using UiPath.UIAutomationNext.Contracts;
    using UiPath.UIAutomationNext.Enums;

    internal class ExecutionContext : IExecutionContext
    {
        public ITypedBagContainer TypedBag { get; set; } = new TypedBagContainer();

        public DropdownData DropdownData { get; } = new DropdownData();

        /// <summary>
        /// Computed on every read, so it follows later changes to BrowserType; any value other than
        /// None counts as a browser.
        /// </summary>
        public bool IsBrowser => BrowserType != NBrowserType.None;

        public NBrowserType BrowserType { get; set; }

        public IUiNodeX TargetApp { get; set; }

        public nint[] WindowHandles { get; set; }

        public IServiceResolver ServiceResolver { get; set; }

        public IUiNodeX TargetNode { get; set; }

        public IUiNodeX LabelNode { get; set; }

        public InputMethod InputMethod { get; set; }

        public SchemaMatchingElement Matching { get; set; }

        public IExecutionCallback Callback { get; set; }
    }
}
