using Abp.Web.Models;

namespace UiPath.Orchestrator.Web.Helpers
{
    /// <summary>
    /// The error body of the web API: the framework's AJAX response with the error and whether the
    /// request was unauthorized.
    /// </summary>
    public class UiAjaxResponse : AjaxResponse
    {
        public UiAjaxResponse(ErrorInfo error, bool unAuthorizedRequest = false)
            : base(error, unAuthorizedRequest)
        {
        }
    }
}
