// The views' imports name these namespaces of the web front end, whose code is not in the sources;
// no view uses anything of them, so they are declared here empty.
namespace UiPath.Orchestrator.Web.UI.Shared.ComponentTagHelpers { }
namespace UiPath.Orchestrator.Web.UI.Shared.HtmlHelpers { }
namespace UiPath.Orchestrator.Web.UI.Mvc { }
namespace UiPath.Orchestrator.UiCustomization { }
namespace UiPath.Web.Common.HtmlHelpers { }
